/*
 * Runs a zombie level. Zombies spawn at the child transforms of a spawn-point holder, either in
 * one pass over the points or in endlessly repeating waves. An optional countdown wins the level
 * when it reaches zero. zombiesRemainingToSpawn is the quota still to create and zombieRemaining
 * the live count. Each RemainingZombiesCounting call lowers the live count, then either starts a
 * refill pass through reGeneratingZombies or asks GameController for the win dialogue. All three
 * spawn loops share zombieGeneratingCounter as the next spawn-point index, and the opening
 * briefing is chosen from the saved level number.
 */
using UnityEngine;

public class Level2 : MonoBehaviour
{
    public float enemyZombieHealth;
    public bool sendWave;
    bool startTimer;
    public float CountDownTime;
    int showingTimeInteger;
    public bool timerActive;
    GameObject timerBackGroundImage;
    GameObject timerText;
    public GameObject playerGameObject;
    public GameObject initialPositionOfPlayer;
    public GameObject zombiePrefab;
    public GameObject[] zombiePrefabs;
    public GameObject zombiePositionGameObject;
    public Transform[] zombiePositions;
    /// <summary>
    /// Quota for the whole level, copied into zombiesRemainingToSpawn when the mission starts.
    /// </summary>
    public int totalZombiesToSpawn;
    int zombiesRemainingToSpawn;
    /// <summary>
    /// Live zombie count. It rises with each spawn and falls with each RemainingZombiesCounting
    /// call.
    /// </summary>
    public int zombieRemaining;
    int currentLevelNo;
    /// <summary>
    /// Static, so it is shared by every Level2 and kept across scene loads until startingMission
    /// sets it back to 0. It rises by one per RemainingZombiesCounting call.
    /// </summary>
    public static int zombieCountingCash;
    public static int zombieHeadShots;
    public GameObject gameControllerGameObject;
    public GameObject DialogueGameObject;
    /// <summary>
    /// Starts at 1 and is reset to 1 because index 0 of zombiePositions is the holder's own
    /// transform, not a spawn point.
    /// </summary>
    int zombieGeneratingCounter = 1;
  
    void Start()
    {
        startingMission();
    }

    void startingMission()
    {
        // The quota is copied before any spawn loop is scheduled, since each loop reads it on its
        // first call.
        zombiesRemainingToSpawn=totalZombiesToSpawn;
        zombieRemaining = 0;
        gameControllerGameObject = GameObject.FindGameObjectWithTag("GC");
        DialogueGameObject = GameObject.FindGameObjectWithTag("MessageDialogue");
        showingDialogueAtStartingTime();
        // GetComponentsInChildren includes the holder itself, which comes first. Four child points
        // give a Length of 5, used as indices 1 to 4.
        zombiePositions = zombiePositionGameObject.gameObject.GetComponentsInChildren<Transform>();
        if (sendWave)
        {
            // Wave mode calls every 1.5 s and never cancels itself, cycling over the points. The
            // one-pass mode calls every 0.5 s and cancels after a single pass.
            InvokeRepeating("generatingWaveOfZombies", 0.5f, 1.5f);
        }
        else
        {
            InvokeRepeating("generatingInitialZombies", 0.5f, 0.5f);
        }
        playerGameObject = GameObject.Find("FPS Player");
        SettingPlayerPosition();
        timer();
        zombieCountingCash = 0;
    }

    void timer()
    {
        // Both lookups must run while the TBG and TT objects are active, because
        // FindGameObjectWithTag skips inactive ones.
        timerBackGroundImage = GameObject.FindGameObjectWithTag("TBG");
        timerText = GameObject.FindGameObjectWithTag("TT");
        if (timerActive)
        {
            startTimer = true;
        }
        else
        {
            startTimer = false;
            // Without a timer the backdrop is hidden, and Update leaves the text alone.
            timerBackGroundImage.SetActive(false);
        }
    }

    void showingDialogueAtStartingTime()
    {
        // Levels not listed here, such as 1 or anything above 20, show no briefing.
        currentLevelNo = PlayerPrefs.GetInt(PP.LevelToLoadPrefs);
        if (currentLevelNo == 2)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(20000);
        }
        else if (currentLevelNo == 3)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(30000);
        }
        else if (currentLevelNo == 4)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(40000);
        }
        else if (currentLevelNo == 5)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(50000);
        }
        else if (currentLevelNo == 6)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(60000);
        }
        else if (currentLevelNo == 7)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }

        else if (currentLevelNo == 8)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }
        else if (currentLevelNo == 9)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(90000);
        }
        else if (currentLevelNo == 10)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }
        else if (currentLevelNo == 11)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }
        else if (currentLevelNo == 12)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(120000);
        }
        else if (currentLevelNo == 13)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }
        else if (currentLevelNo == 14)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }
        else if (currentLevelNo == 15)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(150000);
        }
        else if (currentLevelNo == 16)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(160000);
        }
        else if (currentLevelNo == 17)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }
        else if (currentLevelNo == 18)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(180000);
        }
        else if (currentLevelNo == 19)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(111110);
        }
        else if (currentLevelNo == 20)
        {
            DialogueGameObject.gameObject.GetComponent<brefingText>().StartTyping(200000);
        }
    }
    void SettingPlayerPosition()
    {
        playerGameObject.transform.position = initialPositionOfPlayer.transform.position;
    }

    void generatingInitialZombies()
    {
        if (zombieGeneratingCounter < zombiePositions.Length)
        {
            if (zombiesRemainingToSpawn > 0)
            {
                // The integer form of Random.Range excludes its upper bound, giving 0 to 9. Values
                // 0 to 4 pick prefab 0 and 5 to 9 pick prefab 1, an even split, so zombiePrefabs
                // needs at least two entries.
                int zombieCategoryToGenerate = Random.Range(0, 10);
                if (zombieCategoryToGenerate < 5)
                {
                    zombieCategoryToGenerate = 0;
                }
                else
                {
                    zombieCategoryToGenerate = 1;
                }
                GameObject generatedZombieGameObject = Instantiate(zombiePrefabs[zombieCategoryToGenerate], zombiePositions[zombieGeneratingCounter].transform.position, Quaternion.identity);
                generatedZombieGameObject.transform.rotation = zombiePositions[zombieGeneratingCounter].transform.rotation;
                // Overwrites the prefab's own hit points with the level's value right after
                // spawning.
                generatedZombieGameObject.gameObject.GetComponent<CharacterDamage>().hitPoints = enemyZombieHealth;
                zombiesRemainingToSpawn--;
                zombieRemaining++;

            }
            // The counter advances even when the quota is empty, so the pass still ends after
            // every point has been visited once.
            zombieGeneratingCounter++;
        }
        else
        {
            // The pass ends here, and the counter is reset so later loops start at point 1.
            CancelInvoke("generatingInitialZombies");
            zombieGeneratingCounter = 1;
        }
    }
    void generatingWaveOfZombies()
    {
        // Unlike the one-pass loop, reaching the end only resets the counter; the repeating call
        // keeps stepping even once the quota is 0.
        if (zombieGeneratingCounter < zombiePositions.Length)
        {
            if (zombiesRemainingToSpawn > 0)
            {
                int zombieCategoryToGenerate = Random.Range(0, 10);
                if (zombieCategoryToGenerate < 5)
                {
                    zombieCategoryToGenerate = 0;
                }
                else
                {
                    zombieCategoryToGenerate = 1;
                }
                GameObject generatedZombieGameObject = Instantiate(zombiePrefabs[zombieCategoryToGenerate], zombiePositions[zombieGeneratingCounter].transform.position, Quaternion.identity);
                generatedZombieGameObject.transform.rotation = zombiePositions[zombieGeneratingCounter].transform.rotation;
                generatedZombieGameObject.gameObject.GetComponent<CharacterDamage>().hitPoints = enemyZombieHealth;
                zombiesRemainingToSpawn--;
                zombieRemaining++;

            }
            zombieGeneratingCounter++;
        }
        else
        {
            zombieGeneratingCounter = 1;
        }
    }

    /// <summary>
    /// Also adds one to zombieCountingCash. Calls that leave zombieRemaining above 0 do nothing
    /// further.
    /// </summary>
    public void RemainingZombiesCounting()
    {
        zombieCountingCash++;

        zombieRemaining--;
        // For example, with 3 alive and 5 still to spawn, the third call reaches 0. Because quota
        // remains, a refill pass starts 2 s later and repeats every second.
        if (zombieRemaining <= 0)
        {
            if (zombiesRemainingToSpawn > 0)
            {
                InvokeRepeating("reGeneratingZombies", 2f, 1.0f);
                // The reset takes effect before the first refill call two seconds later, so
                // refills begin at point 1.
                zombieGeneratingCounter = 1;
            }
            else
            {
                // On level 20 the win needs zombieRemaining below 0. A call that brings the count
                // to exactly 0 with no quota left does not win; a further call is needed.
                if (PlayerPrefs.GetInt(PP.LevelToLoadPrefs) == 20)
                {
                    if (zombieRemaining < 0)
                    {
                        gameControllerGameObject.gameObject.GetComponent<GameController>().ShowGameWinDialogue();
                    }
                }
                else
                {
                    gameControllerGameObject.gameObject.GetComponent<GameController>().ShowGameWinDialogue();
                }
            }
        }

    }
    /// <summary>
    /// Unlike the other spawn loops, the counter advances only after a spawn. The loop stops once
    /// the spawn quota is used up or the pass has covered every spawn point; the next kill of the
    /// last live zombie then starts the next refill.
    /// </summary>
    void reGeneratingZombies()
    {

        if (zombieGeneratingCounter < zombiePositions.Length)
        {
            if (zombiesRemainingToSpawn > 0)
            {
                int zombieCategoryToGenerate = Random.Range(0, 10);
                if (zombieCategoryToGenerate < 5)
                {
                    zombieCategoryToGenerate = 0;
                }
                else
                {
                    zombieCategoryToGenerate = 1;
                }

                GameObject generatedZombieGameObject = Instantiate(zombiePrefabs[zombieCategoryToGenerate], zombiePositions[zombieGeneratingCounter].transform.position, Quaternion.identity);
                generatedZombieGameObject.transform.rotation = zombiePositions[zombieGeneratingCounter].transform.rotation;
                generatedZombieGameObject.gameObject.GetComponent<CharacterDamage>().hitPoints = enemyZombieHealth;
                zombiesRemainingToSpawn--;
                zombieRemaining++;
                zombieGeneratingCounter++;

            }

            else
            {
                CancelInvoke("reGeneratingZombies");
                zombieGeneratingCounter = 1;
            }
        }
        else
        {
            CancelInvoke("reGeneratingZombies");
            zombieGeneratingCounter = 1;
        }
    }
    void Update()
    {
        // With timeScale 0 the deltaTime is 0, so the countdown holds while a panel has frozen
        // play.
        if (startTimer)
        {
            // Convert.ToInt32 rounds to the nearest even number, so the display shows 2 when 2.5 s
            // are left.
            CountDownTime -= Time.deltaTime;
            showingTimeInteger = System.Convert.ToInt32(CountDownTime);
            timerText.gameObject.GetComponent<UnityEngine.UI.Text>().text = showingTimeInteger.ToString();
            // Clearing startTimer first makes this branch run once. The text is forced to "0"
            // because rounding could leave a small negative value showing otherwise.
            if (CountDownTime <= 0)
            {
                startTimer = false;
                timerText.gameObject.GetComponent<UnityEngine.UI.Text>().text = "0";
                gameControllerGameObject.gameObject.GetComponent<GameController>().ShowGameWinDialogue();
            }

        }
        else
        {

        }
    }
}
