/*
 * Runs an objective-based level. Start locks the second weapon, hides the timer backdrop, shows
 * the first objective with its briefing and moves the player to the start point. Each
 * UpdateObjective call hides the current objective and shows the next. After the last one it
 * unlocks the second weapon and asks GameController for the win dialogue.
 */
using UnityEngine;

public class Level1 : MonoBehaviour {

    public GameObject playerGameObject;
      
    public GameObject initialPositionOfPlayer;
    public GameObject[] objectives;
   int objectiveIndex;


    public GameObject DialogueGameObject;
    public GameObject gameControllerGameObject;
    GameObject timerBackGroundImage;
    // Use this for initialization
    void Start ()
    {
        deAssigningWeapons();
        // FindGameObjectWithTag does not find inactive objects, so the TBG object must still be
        // active when this runs.
        GameObject.FindGameObjectWithTag("TBG").gameObject.SetActive(false);
        gameControllerGameObject = GameObject.FindGameObjectWithTag("GC");
        DialogueGameObject = GameObject.FindGameObjectWithTag("MessageDialogue");

        objectives[objectiveIndex].SetActive(true);
        // The briefing must be found and started before assigningPlayerPosition, which looks up
        // the player by the name FPS Player.
        DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111111);
        assigningPlayerPosition();
    }

    void assigningPlayerPosition()
    {
        playerGameObject = GameObject.Find("FPS Player");
        playerGameObject.transform.position = initialPositionOfPlayer.transform.position;
    }

    void deAssigningWeapons()
    {
        PlayerPrefs.SetInt("UnlockWeaponNo1", 1);
        PlayerPrefs.SetInt("UnlockWeaponNo2", 0);
    }

    void AsigningWeapons()
    {
        PlayerPrefs.SetInt("UnlockWeaponNo1", 1);
        PlayerPrefs.SetInt("UnlockWeaponNo2", 1);
    }
    public void UpdateObjective()
    {
        objectives[objectiveIndex].SetActive(false);
        DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);

        // With three objectives, the first two calls show indices 1 and 2, and the third call ends
        // the level.
        if (objectiveIndex < objectives.Length - 1)
        {
            objectiveIndex++;
            objectives[objectiveIndex].SetActive(true);
        }
        else
        {
            AsigningWeapons();
            gameControllerGameObject.gameObject.GetComponent<GameController>().ShowGameWinDialogue();
        }
    }
    public void levelFailed()
    {
        GameObject.FindGameObjectWithTag("GC").gameObject.GetComponent<GameController>().ShowGameLoseDialogue();
    }
   // Update is called once per frame
   void Update () {
		
	}
}
