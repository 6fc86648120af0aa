using UnityEngine;
using TMPro;

public class HighscoreUpdate : MonoBehaviour
{
    void Start()
    {
        // Both keys default to 0 when unset.
        float highscore = PlayerPrefs.GetFloat("highscore");
        float score = PlayerPrefs.GetFloat("currentScore");
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        string highscoreString = highscore.ToString("0.00");
        string scoreString = score.ToString("0.00");

        // A current score of 0 is read as the marker for a new highscore.
        if (score == 0)//Was not able to pass highscore in futile attempt, so made in scene selection based on conditions
            text.text = "New Highscore: " + highscoreString + "\nCongratulations!";
        else
            text.text = "Your score: " + scoreString + " sec            Current Highscore: " + highscoreString + " sec";
    }
}
