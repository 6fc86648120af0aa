using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Drives the scenes as the host joins them: the host's commands, and what the game logs.
/// </summary>
internal static class Play
{
    private static readonly StringWriter s_log = new StringWriter();

    static Play()
    {
        Scenes.Register();
        Console.SetOut(s_log);
    }

    public static string Log => s_log.ToString();

    public static string Scene => Regex.Matches(Log, @"Scene (\w+);").Last().Groups[1].Value;

    public static void Load(string scene)
    {
        s_log.GetStringBuilder().Clear();
        Engine.LoadScene(scene);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
    }

    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    public static List<GameObject> All(string name) => Engine.Objects.Where(o => o.name == name && o.activeInHierarchy).ToList();

    public static GridHex Grid => Find("HexGrid").GetComponent<GridCreator>().GetGrid();

    public static GameObject Player => Find("Player");

    public static float TimeLeft => Find("Timer").GetComponent<MMCountdown>().CurrentTime;

    public static Vector2Int TileOf(Vector3 position)
    {
        Grid.GetCenter(position, out Vector2Int cell);
        return cell;
    }

    /// <summary>"click" or "point" at the screen point of a tile.</summary>
    public static void At(string verb, Vector2Int cell)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(Grid.GetWorldPosition(cell));
        Do(FormattableString.Invariant($"{verb} {screen.x} {screen.y}"));
    }

    /// <summary>Tiles of a type, inside the map away from its edges and its buttons.</summary>
    public static List<Vector2Int> Cells(FieldType type)
    {
        List<Vector2Int> cells = new List<Vector2Int>();
        for (int x = 8; x < 55; x++)
        {
            for (int y = 6; y < 48; y++)
            {
                if (Grid.GetFieldTypeValue(new Vector2Int(x, y)) == type)
                {
                    cells.Add(new Vector2Int(x, y));
                }
            }
        }
        return cells;
    }

    /// <summary>Puts the player at a point and runs a frame, as a jump landing there would.</summary>
    public static void MovePlayer(Vector3 position)
    {
        Player.transform.position = position;
        Do("wait 0.02");
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }
}
