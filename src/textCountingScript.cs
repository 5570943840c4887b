/*
 * Counts a UI Text up from 0 to NumberToReach, one step per frame with a sound each step, then
 * mutes and reports to GameController once. The object named zombieKilled steps by 1. Others step
 * by 1 for targets below 8 and by 5 otherwise, so 12 shows 5, 10 and then 15.
 */
using UnityEngine;

public class textCountingScript : MonoBehaviour {
    public int NumberToReach;
    int textInteger;
    bool messageSent;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (textInteger < NumberToReach)
        {
            if (gameObject.name == "zombieKilled")
            {
                textInteger++;
            }
            else
            {
                if (NumberToReach < 8)
                {
                    textInteger++;
                }
                else
                {
                    textInteger+=5;
                }
            }
        gameObject.GetComponent<UnityEngine.UI.Text>().text = textInteger.ToString();
            gameObject.GetComponent<AudioSource>().Play();
        }
        else
        {
            if (!messageSent)
            {
                messageSent = true;
                gameObject.GetComponent<AudioSource>().mute = true;
                // An object named L reports a finished lose counter, and any other name reports a
                // win counter.
                if (gameObject.name == "L")
                {
                    GameObject.FindGameObjectWithTag("GC").gameObject.GetComponent<GameController>().SendMessage("assigningLoseText");
                }
                else
                {
                    GameObject.FindGameObjectWithTag("GC").gameObject.GetComponent<GameController>().SendMessage("assigningText");
                }
            }
            
        }
	}
}
