// The start: a console host that plays Unity's part for the game's scripts. It builds the scenes
// (Scenes.cs), runs the frames on the stand-in engine in stubs/ and takes typed pointer input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Printed by the default case, which also takes any known command whose guard fails, such as
    /// "wait -1" or "click 5".
    /// </summary>
    private const string Help = @"Commands, one a line:
  click X Y     pointer to screen pixel (X, Y) and a press of Click, one frame
  point X Y     pointer to (X, Y), one frame
  wait S        run frames for S seconds of game time (0.02 s frames)
  button NAME   press a button of the current scene
  find NAME     list the active objects whose name contains NAME
  quit";

    public static void Main()
    {
        Scenes.Register();
        Engine.LoadScene("Intro");
        string line;
        // The loop stops at the end of input, once a script has asked to quit, or when Execute
        // returns false; the quit flag is checked before each read, so no further line is read
        // after a quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && Execute(line))
        {
        }
    }

    /// <summary>
    /// Runs one command; false when the run should end.
    /// </summary>
    public static bool Execute(string line)
    {
        // Keeps the command and the rest of the line apart; for example, "click 120 340" gives
        // ["click", "120 340"].
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        // A word that does not parse becomes NaN, not a dropped word. "point 1 x" therefore gives
        // two numbers, one of them NaN, which fails the point check below.
        float[] numbers = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        bool point = numbers.Length == 2 && !numbers.Any(float.IsNaN);
        switch (words.FirstOrDefault())
        {
            case "click" when point:
            case "point" when point:
                Scenes.ClickPosition.SetValue(new Vector2(numbers[0], numbers[1]));
                if (words[0] == "click")
                {
                    // The press is made before the frame runs, so the scripts see the click during
                    // the same frame as the new position.
                    Scenes.Click.Press();
                }
                Engine.RunFrame(Scenes.FrameLength);
                break;
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                // The count is the game time divided by the frame length, rounded; for example,
                // "wait 1.5" gives 75 frames. The loop ends early if a frame asks to quit.
                for (int frame = (int)Math.Round(numbers[0] / Scenes.FrameLength); frame > 0 && !Engine.QuitRequested; frame--)
                {
                    Engine.RunFrame(Scenes.FrameLength);
                }
                break;
            // A button that is registered but inactive falls through to the next case. For
            // example, Resume while the game is not paused.
            case "button" when Scenes.Buttons.TryGetValue(argument, out var button) && button.button.activeInHierarchy:
                button.press?.Invoke();
                Engine.RunFrame(Scenes.FrameLength);
                break;
            case "button":
                Console.WriteLine($"No active button '{argument}' here: {string.Join(", ", Scenes.Buttons.Keys)}");
                break;
            case "find" when argument.Length > 0:
                // The copy taken by ToList keeps the listing stable even if a call below changes
                // the object list.
                foreach (GameObject found in Engine.Objects.Where(o => o.activeInHierarchy && o.name.Contains(argument)).ToList())
                {
                    Vector3 position = found.transform.position;
                    // UI objects and scenes without a main camera print no screen position.
                    Vector3? screen = found.transform is RectTransform ? null : Camera.main?.WorldToScreenPoint(position);
                    string onScreen = screen is Vector3 s ? FormattableString.Invariant($", screen ({s.x:0.#}, {s.y:0.#})") : "";
                    Console.WriteLine(FormattableString.Invariant($"{found.name} at ({position.x:0.##}, {position.y:0.##}, {position.z:0.##}){onScreen}"));
                }
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return !Engine.QuitRequested;
    }
}
