/*
 * Runs the in-scene game flow. On start it activates the saved level's object and sets up the
 * shooting controls and reward buttons from AdManager.displayStatus. Later it shows the win, lose
 * and pause panels, freezing play with Time.timeScale. Reward buttons set rewardType and go
 * through Reward, which shows a prompt and requests an interstitial. FzInertADResult reads a JSON
 * result and grants auto fire, full health or a revive only for a click. Level scripts call the
 * win and lose dialogues, the counting texts report back by message, and UI buttons route through
 * gamePlayButtonClick, where scene changes run through LevelCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
    public GameObject playerGameobject;
    public GameObject NoVideoText;
    public GameObject loadingScreen;
    /// <summary>
    /// Holds the scene load most recently started by LevelCoroutine.
    /// </summary>
    AsyncOperation async;
    /// <summary>
    /// One-based level number set by SpawningLevel. It indexes levels as LoadedLevel - 1, and
    /// because it is static it keeps its value across scene loads until the next SpawningLevel
    /// call.
    /// </summary>
    public static int LoadedLevel;
    /// <summary>
    /// Set once an outcome dialogue is under way. showLoseBeforePanelImage opens the lose panel
    /// only while it is false, and reviveFunction clears it so a later loss can show the panel
    /// again.
    /// </summary>
    public bool gameWinlose;
    public GameObject[] levels;
    public GameObject winPanel, winBeforePanelImage, losePanel, loseBeforePanelImage, pausePanel, tutorialPanel, autoshoot, manualshoot, firebutton;
    public GameObject headTorchLight;
    public Text[] winningTexts;
    public Text[] loseTexts;
    /// <summary>
    /// Shared by assigningText and assigningLoseText as the index of the counter now running. It
    /// starts at 0, and index 0 is never activated here.
    /// </summary>
    int textCounter;
    int totalWinningReward, totalWinningReward1, totalWinningReward2, totalWinningReward3, TotalAssigningTestFinalChapi;
    static int addsCounter;
    public GameObject message;
    public GameObject tipsBack;
    public GameObject onRewardClick, onRewardFail, onRewardSuccess,winNext,healthButton,reviveButton;
    /// <summary>
    /// Set by the button handlers before Reward and read again by FzInertADResult to choose what to
    /// grant, so it must still hold the requested kind when the result is handled.
    /// </summary>
    RewardType rewardType;
    /// <summary>
    /// Once true, AutoShooting no longer asks for an ad while this controller exists.
    /// </summary>
    bool isGetAutoFire;
    /// <summary>
    /// Counts full-health grants; the health button is hidden at the third.
    /// </summary>
    int GetHealthCount;

    void Start () {
        // This must run before anything reads LoadedLevel or the saved level key, because it seeds
        // the key with 1 when it is missing. It also starts the saved level.
        SpawningLevel();
		// On level 1, play starts frozen behind the message until messagehide sets timeScale back
		// to 1.
		if(PlayerPrefs.GetInt(PP.LevelToLoadPrefs) == 1)
        {
            Time.timeScale = 0;
            message.SetActive(true);
        }
        firebutton.SetActive(false);
        gameWinlose = false;
        // Invoke runs on scaled time, so on level 1 the tutorial only appears half a second after
        // messagehide has resumed time.
        Invoke("hideBanner", .5f);
        AudioListener.volume = 1;
        // Statuses 0 and 1 show the next button and hide both reward buttons. Statuses 2 and 3
        // start through ManualShooting, with the fire button shown and Pointer.autocheck true.
        if (AdManager.displayStatus == 0 || AdManager.displayStatus == 1)
        {
            winNext.SetActive(true);
            healthButton.SetActive(false);
            reviveButton.SetActive(false);
        }
        if(AdManager.displayStatus == 2 || AdManager.displayStatus == 3)
        {
            ManualShooting();
        }
        // Status 3 also requests an interstitial at start, passing the string "null" as the name.
        if (AdManager.displayStatus == 3)
        {
            com.apptutti.ad.SuperSDK.getInstance().instl("null");
        }
    }

    void Reward()
    {
        onRewardFail.SetActive(false);
        onRewardSuccess.SetActive(false);
        // Only the prompt text is chosen here; the reward itself is granted in FzInertADResult.
        switch (rewardType)
        {
            case RewardType.AutoFire:
                onRewardClick.GetComponent<UnityEngine.UI.Text>().text = "点击广告免费解锁自动开火";
                break;
            case RewardType.RestoreHealth:
                onRewardClick.GetComponent<UnityEngine.UI.Text>().text = "点击广告免费血量加满";
                break;
            case RewardType.Revive:
                onRewardClick.GetComponent<UnityEngine.UI.Text>().text = "点击广告免费复活";
                break;
        }
        StartCoroutine(ChangeTips(onRewardClick));
        com.apptutti.ad.SuperSDK.getInstance().instl(transform.name);
    }

    void FzInertADResult(string json)
    {
        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(json);
        bool result = (bool)jsonData["result"];
        string state = jsonData["state"].ToString();
        // A grant needs both result true and state "click". Every other combination, including
        // result true with a different state, shows the failure prompt instead.
        if (result && state == "click")
        {
            onRewardClick.SetActive(false);
            onRewardFail.SetActive(false);
            switch (rewardType)
            {
                case RewardType.AutoFire:
                    isGetAutoFire = true;
                    manualshoot.SetActive(true);
                    autoshoot.SetActive(false);
                    firebutton.SetActive(false);
                    // These are the same four steps AutoShooting takes when no ad is required.
                    Pointer.autocheck = false;
                    onRewardSuccess.GetComponent<UnityEngine.UI.Text>().text = "已成功解锁自动开火";
                    break;
                case RewardType.RestoreHealth:
                    GetHealthCount++;
                    playerGameobject.GetComponent<FPSPlayer>().FullHealth();
                    // The count only grows, so the button hides exactly once, after the third
                    // grant.
                    if (GetHealthCount == 3)
                    {
                        healthButton.SetActive(false);
                    }
                    onRewardSuccess.GetComponent<UnityEngine.UI.Text>().text = "已成功血量加满";
                    break;
                case RewardType.Revive:
                    reviveFunction();
                    onRewardSuccess.GetComponent<UnityEngine.UI.Text>().text = "已成功复活";
                    break;
            }
            StartCoroutine(ChangeTips(onRewardSuccess));
        }
        else
        {
            onRewardClick.SetActive(false);
            onRewardSuccess.SetActive(false);
            switch (rewardType)
            {
                case RewardType.AutoFire:
                    onRewardFail.GetComponent<UnityEngine.UI.Text>().text = "未点击广告无法解锁自动开火";
                    break;
                case RewardType.RestoreHealth:
                    onRewardFail.GetComponent<UnityEngine.UI.Text>().text = "未点击广告无法血量加满";
                    break;
                case RewardType.Revive:
                    onRewardFail.GetComponent<UnityEngine.UI.Text>().text = "未点击广告无法复活";
                    break;
            }
            StartCoroutine(ChangeTips(onRewardFail));
        }
    }

    /// <summary>
    /// Shows the tip and its background for one second of scaled time. If timeScale is 0,
    /// WaitForSeconds does not advance and the tip stays visible until time resumes.
    /// </summary>
    IEnumerator ChangeTips(GameObject obj)
    {
        tipsBack.SetActive(true);
        obj.SetActive(true);
        yield return new WaitForSeconds(1f);
        tipsBack.SetActive(false);
        obj.SetActive(false);
    }
    public void RestoreHealth()
    {
        rewardType = RewardType.RestoreHealth;
        Reward();
    }

    public void messagehide()
    {
        message.SetActive(false);
        Time.timeScale = 1f;
    }
    /// <summary>
    /// With status 2 or 3, the first call only asks for an ad and returns; the switch happens in
    /// FzInertADResult after a click. With any other status, or once the reward was won, it
    /// switches at once.
    /// </summary>
    public void AutoShooting() {
        if(AdManager.displayStatus == 2 || AdManager.displayStatus == 3)
        {
            if(!isGetAutoFire)
            {
                rewardType = RewardType.AutoFire;
                Reward();
                return;
            }
        }
        manualshoot.SetActive(true);
        autoshoot.SetActive(false);
        firebutton.SetActive(false);
        Pointer.autocheck = false;
    }
    /// <summary>
    /// Reverses AutoShooting: shows the autoshoot object and the fire button, hides manualshoot and
    /// sets Pointer.autocheck true.
    /// </summary>
    public void ManualShooting() {
        manualshoot.SetActive(false);
        autoshoot.SetActive(true);
        firebutton.SetActive(true);
        Pointer.autocheck = true;
    }
    /// <summary>
    /// On level 1 only, shows the tutorial panel and hides it two seconds of scaled time later.
    /// </summary>
    void hideBanner()
    {
        if(PlayerPrefs.GetInt(PP.LevelToLoadPrefs) == 1)
        {
            tutorialPanel.SetActive(true);
            Invoke("hideTutorial", 2f);
        }
    }
    void hideTutorial()
    {
        tutorialPanel.SetActive(false);
    }
    /// <summary>
    /// Leaves an existing saved level untouched and only writes 1 when no value has been saved yet,
    /// then activates that level's object.
    /// </summary>
    void SpawningLevel()
    {
        if (PlayerPrefs.HasKey(PP.LevelToLoadPrefs))
        {

        }
        else
        {
            PlayerPrefs.SetInt(PP.LevelToLoadPrefs, 1);
        }
        LoadedLevel = PlayerPrefs.GetInt(PP.LevelToLoadPrefs);
        // A saved value of 1 activates levels[0]. A saved value of 0 or above levels.Length
        // throws; the cnext button keeps the value between 1 and 15.
        levels[LoadedLevel - 1].SetActive(true);
    }
    void Update () {
        // Escape pauses exactly as the pause button does: it mutes audio, requests an
        // interstitial, shows the panel and stops time.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AudioListener.volume = 0;
            com.apptutti.ad.SuperSDK.getInstance().instl("null");
            pausePanel.SetActive (true);
            Time.timeScale = 0;  
        }
    }

    public void ShowGameWinDialogue()
    {
        // The win panel opens two seconds of scaled time later, and time then stops.
        Invoke("showWinBeforePanelImage", 2f);
        // Progress unlocks only when the level played is the highest unlocked one. For example,
        // winning level 4 with 4 unlocked raises it to 5, and a repeat call in the same win then
        // finds 4 ≠ 5 and does nothing. Replaying level 2 changes nothing.
        if(PlayerPrefs.GetInt(PP.LevelToLoadPrefs) == PlayerPrefs.GetInt(PP.UnlockedLevelPrefs))
        {
            PlayerPrefs.SetInt(PP.UnlockedLevelPrefs, PlayerPrefs.GetInt(PP.UnlockedLevelPrefs) + 1);
            Debug.Log(PlayerPrefs.GetInt(PP.UnlockedLevelPrefs));
        }
        // On level 1 the flag stays false, so a later loss there can still open the lose panel.
        if(LoadedLevel != 1 && !gameWinlose)
        {
            gameWinlose = true;
        }
	}
    void showWinBeforePanelImage()
    {
        com.apptutti.ad.SuperSDK.getInstance().instl("null");
        winPanel.SetActive(true);
        Time.timeScale = 0;
	}

    /// <summary>
    /// A win counter has finished: the next one of winningTexts starts counting.
    /// </summary>
    void assigningText()
    {
        textCounter++;
        if (textCounter < winningTexts.Length)
        {
            winningTexts[textCounter].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A lose counter has finished: the next one of loseTexts starts counting. After the last,
    /// textCounter starts over, so that the win counters still run from their first after a revive.
    /// </summary>
    void assigningLoseText()
    {
        textCounter++;
        if (textCounter < loseTexts.Length)
        {
            loseTexts[textCounter].gameObject.SetActive(true);
        }
        else
        {
            textCounter = 0;
        }
    }

    void savingPrefs()
    {
        int totalZombiesToSpawn = GameObject.FindGameObjectWithTag("MC").gameObject.GetComponent<Level2>().totalZombiesToSpawn;
    }
	public void ShowGameLoseDialogue()
	{
        Invoke("showLoseBeforePanelImage", 2f);
	}

	void showLoseBeforePanelImage()
	{
        // Only the first outcome opens the lose panel and requests the ad. A second call, or a
        // call after a win on other levels, does neither.
        if(!gameWinlose)
        {
            gameWinlose = true;
            com.apptutti.ad.SuperSDK.getInstance().instl("null");
            losePanel.SetActive(true);
        }
        // Time stops even when the panel is not shown.
        Time.timeScale = 0;
	}

    /// <summary>
    /// Dispatches on the button's GameObject name. There is no default case, so a renamed button
    /// does nothing.
    /// </summary>
    public void gamePlayButtonClick(Button B)
    {
        switch (B.name)
        {
            case "torch":
                if (headTorchLight.GetComponent<Light>().enabled)
                {
                    headTorchLight.GetComponent<Light>().enabled = false;
                }
                else
                {
                    headTorchLight.GetComponent<Light>().enabled = true;
                }
                break;
            case "cnext":
                // timeScale is global and is not reset by a scene load, so each case that loads a
                // scene sets it back to 1 first.
                Time.timeScale=1;
                // Advances the saved level and then reloads the current scene, whose Start
                // activates the new level. For example, 14 goes to 15, and 15 or more goes back to
                // 1.
                if(PlayerPrefs.GetInt(PP.LevelToLoadPrefs) >= 15)
                {
                    PlayerPrefs.SetInt(PP.LevelToLoadPrefs, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(PP.LevelToLoadPrefs, PlayerPrefs.GetInt(PP.LevelToLoadPrefs) + 1);
                }
                // The saved value must be written before the reload so that SpawningLevel in the
                // new scene reads it.
                StartCoroutine(LevelCoroutine(SceneManager.GetActiveScene().name));
                loadingScreen.SetActive(true);
                break;
            case "loserevive":
                rewardType = RewardType.Revive;
                Reward();
                break;
            // Reloads the current scene with the saved level unchanged.
            case "fnext":
                Time.timeScale = 1;
                StartCoroutine(LevelCoroutine(SceneManager.GetActiveScene().name));
                loadingScreen.SetActive(true);
                break;
            case "pause":
                AudioListener.volume = 0;
                com.apptutti.ad.SuperSDK.getInstance().instl("null");
                pausePanel.SetActive(true);
                Time.timeScale = 0;
                break;
            case "resume":
                Time.timeScale=1;
                AudioListener.volume = 1;
                pausePanel.SetActive(false);
                Time.timeScale = 1;
                break;
            case "mainmenu":
                Time.timeScale=1;
                StartCoroutine(LevelCoroutine("mainmenu"));
                loadingScreen.SetActive(true);
                break;
            case "replay":
                Time.timeScale = 1;
                AudioListener.volume = 1;
                StartCoroutine(LevelCoroutine(SceneManager.GetActiveScene().name));
                loadingScreen.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Asks FPSPlayer by message to restore health, closes the lose panel and clears gameWinlose so
    /// a later loss shows again. It then resumes time frozen by showLoseBeforePanelImage.
    /// </summary>
    void reviveFunction()
    {
        playerGameobject.GetComponent<FPSPlayer>().SendMessage("reviveFullHealth");
        losePanel.SetActive(false);
        gameWinlose = false;
        Time.timeScale = 1;
    }

    IEnumerator LevelCoroutine(string str)
    {
        async = SceneManager.LoadSceneAsync(str);
        // With activation allowed, the new scene replaces this one as soon as it has loaded, which
        // ends this coroutine.
        async.allowSceneActivation = true;

        float perc = 0.01f;
        while (!async.isDone)
        {
            yield return null;
            // Each frame moves perc 1.5% of the remaining gap toward 1; for example, 0.01 becomes
            // about 0.025.
            perc = Mathf.Lerp(perc, 1f, 0.015f);
        }
    }
}
