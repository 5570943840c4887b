using UnityEngine;

/// <summary>
/// Sits on the "MessageDialogue" object and types a briefing line into its Text one letter at a
/// time, on scaled time, so the typing waits while time is frozen.
/// </summary>
public class brefingText : MonoBehaviour {
    public float lettersPerSecond = 20f;
    string line = "";
    float lettersTyped;

    /// <summary>
    /// Starts over with the line for textNo. A number with no line shows nothing.
    /// </summary>
    public void StartTyping(int textNo)
    {
        switch (textNo)
        {
            case 111111: line = "Welcome, soldier. Follow the objectives to learn the basics."; break;
            case 111110: line = "Stay alert and move on to the next task."; break;
            case 20000: line = "Zombies are in the streets. Clear them out."; break;
            case 30000: line = "The horde is growing. Hold your ground."; break;
            case 40000: line = "Survivors need time. Keep the zombies back."; break;
            case 50000: line = "The town is overrun. Fight your way through."; break;
            case 60000: line = "Stronger zombies are coming. Aim for the head."; break;
            case 90000: line = "The night is long. Keep your torch ready."; break;
            case 120000: line = "They come in waves now. Do not stop firing."; break;
            case 150000: line = "The last safe zone is under attack. Defend it."; break;
            case 160000: line = "Push into the infected zone."; break;
            case 180000: line = "The source of the outbreak is near."; break;
            case 200000: line = "The boss zombie is here. Bring it down."; break;
            default: line = ""; break;
        }
        lettersTyped = 0;
        gameObject.GetComponent<UnityEngine.UI.Text>().text = "";
    }

    void Update () {
        if (lettersTyped < line.Length)
        {
            lettersTyped += Time.deltaTime * lettersPerSecond;
            int shown = lettersTyped < line.Length ? (int)lettersTyped : line.Length;
            gameObject.GetComponent<UnityEngine.UI.Text>().text = line.Substring(0, shown);
        }
    }
}
