// The host's part of the level scene "game", on the engine stand-in: builds the scene's objects in
// code as the scene lays them out, runs its frames and hands the player's typed input to the
// scripts, one command a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static System.FormattableString;

public static class Program
{
    /// <summary>
    /// Prints the status once after the first frame, then answers each input line until the input
    /// ends. Blank lines are skipped here, which Command relies on, since it reads words[0].
    /// </summary>
    public static void Main(string[] args)
    {
        // The first argument is the display status and the second the saved level, each 0 when
        // left out. int.Parse throws on a non-numeric argument, so "3 5" starts with display
        // status 3 and saved level 5.
        Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? int.Parse(args[1]) : 0);
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null;)
            if (line.Trim() != "") Console.WriteLine(Command(line));
    }

    /// <summary>
    /// Sets what the main menu would have saved (level 0: nothing), loads "game" and runs its first
    /// frame.
    /// </summary>
    public static void Start(int displayStatus, int savedLevel)
    {
        AdManager.displayStatus = displayStatus;
        // Only a positive level is written, so with 0 both keys stay unset and Status reads them
        // as 0. The saved level also becomes the highest unlocked one.
        if (savedLevel > 0)
        {
            PlayerPrefs.SetInt(PP.LevelToLoadPrefs, savedLevel);
            PlayerPrefs.SetInt(PP.UnlockedLevelPrefs, savedLevel);
        }
        // The builder must be registered before Load, which looks it up by name. A scene with no
        // builder comes up empty, and Status then reports that this code does not hold it.
        Host.Register("game", BuildGame);
        Host.Load("game");
        // Load only builds the objects. This frame runs Start on each active behaviour, including
        // any that those Starts activate, then one Update, so the first status reflects the
        // scripts' own setup.
        Host.Frame();
    }

    /// <summary>Handles one typed line; returns what it says and then the status line.</summary>
    public static string Command(string line)
    {
        // Splits into at most three words, the last keeping its inner spaces, so "touch DeathZone
        // FPS Player" gives touch, DeathZone and "FPS Player". The line needs at least one
        // non-space character, or words[0] does not exist.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Everything after the command word, e.g. "DeathZone FPS Player" for the touch above.
        // One-argument commands read this rather than words[1], so names with spaces work.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        string second = words.Length > 2 ? words[2] : "";
        // Parsed with the invariant culture, so a dot is the decimal separator whatever the
        // machine's locale. Commands that take no number ignore isNumber.
        bool isNumber = float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
        string said;
        switch (words[0])
        {
            case "wait":
                // Host.Run turns seconds into whole frames of 1/30 s by rounding: wait 1 runs 30
                // frames, wait 0.1 runs 3, and wait 0.01 gives 0.3, which rounds to none.
                if (isNumber) Host.Run(number);
                said = isNumber ? "" : "wait takes seconds";
                break;
            case "click": said = Click(rest); break;
            case "send": said = Send(words.Length > 1 ? words[1] : "", second); break;
            case "key":
                // KeyCode.None is refused because Input.GetKeyDown never reports it as pressed.
                bool known = Enum.TryParse(rest, out KeyCode key) && key != KeyCode.None;
                if (known)
                {
                    // Press only queues the key. The frame run right after copies it into the
                    // pressed key, so the Updates of that one frame are the only ones that see it.
                    Host.Press(key);
                    Host.Frame();
                }
                said = known ? "" : "no key " + rest;
                break;
            case "touch": said = Touch(words.Length > 1 ? words[1] : "", second); break;
            case "ad":
                // Anything after ad other than exactly click, including nothing, makes the next ad
                // close instead.
                com.apptutti.ad.SuperSDK.clickNextAd = rest == "click";
                said = "the viewer will " + (rest == "click" ? "click" : "close") + " the next ad";
                break;
            case "hit": said = isNumber ? Hit(number) : "hit takes hit points"; break;
            case "hurt": said = isNumber ? Hurt(number) : "hurt takes hit points"; break;
            case "show": said = Show(rest); break;
            default: said = "unknown command " + words[0]; break;
        }
        // A command with nothing to say returns only the status line.
        return (said == "" ? "" : said + "\n") + Status();
    }

    /// <summary>
    /// The button object must be active and carry a Button, and the GC object must be active too.
    /// The Button is then passed to GameController.gamePlayButtonClick.
    /// </summary>
    static string Click(string name)
    {
        GameObject button = GameObject.Find(name);
        GameObject controller = GameObject.FindGameObjectWithTag("GC");
        if (button == null || button.GetComponent<Button>() == null || controller == null) return "no button " + name + " is shown";
        controller.GetComponent<GameController>().gamePlayButtonClick(button.GetComponent<Button>());
        return "";
    }

    static string Send(string name, string method)
    {
        GameObject receiver = GameObject.Find(name);
        if (receiver == null) return "no active object " + name;
        receiver.SendMessage(method);
        return "";
    }

    /// <summary>What the engine's physics does when the other object enters the trigger.</summary>
    static string Touch(string name, string otherName)
    {
        GameObject trigger = GameObject.Find(name);
        GameObject other = GameObject.Find(otherName);
        if (trigger == null || other == null || other.GetComponent<Collider>() == null) return "no active " + name + " or " + otherName + " with a collider";
        trigger.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        return "";
    }

    /// <summary>
    /// Returns active objects with CharacterDamage in the order they entered the scene. Prefabs are
    /// kept out of Host.Objects, so Walker and Runner never count, and the Boss counts only while
    /// its level is active.
    /// </summary>
    static IEnumerable<GameObject> Zombies() => Host.Objects.Where(o => o.activeInHierarchy && o.GetComponent<CharacterDamage>() != null);

    /// <summary>The kit's damage: the oldest live zombie loses the hit points and at 0 is killed.</summary>
    static string Hit(float damage)
    {
        GameObject zombie = Zombies().FirstOrDefault();
        if (zombie == null) return "no live zombie";
        CharacterDamage character = zombie.GetComponent<CharacterDamage>();
        // Hit points may drop below zero: a zombie at 70 hit by 30 keeps 40 and lives, while one
        // hit by 80 goes to -10 and dies.
        character.hitPoints -= damage;
        if (character.hitPoints > 0) return Invariant($"{zombie.name} has {character.hitPoints} hit points left");
        // Destroy takes the zombie out of the scene at once, so the counting below no longer sees
        // it, while its name stays readable for the reply.
        UnityEngine.Object.Destroy(zombie);
        // The kill counting is done by the first active object tagged MC, so one of Level2 to
        // Level20 must be active. Level1 carries no MC tag.
        GameObject.FindGameObjectWithTag("MC").GetComponent<Level2>().RemainingZombiesCounting();
        return zombie.name + " dies; kills in this level: " + Level2.zombieCountingCash;
    }

    /// <summary>The kit's damage to the player: at 0 the player dies and the level is lost.</summary>
    static string Hurt(float damage)
    {
        // A player already at 0 counts as dead, so the lose dialogue is not shown a second time.
        GameObject playerObject = GameObject.Find("FPS Player");
        if (playerObject == null || playerObject.GetComponent<FPSPlayer>().hitPoints <= 0) return "no live player";
        FPSPlayer player = playerObject.GetComponent<FPSPlayer>();
        // Clamped at zero: 30 hit points hurt by 50 end at 0, not -20.
        player.hitPoints = Math.Max(0f, player.hitPoints - damage);
        if (player.hitPoints > 0) return "";
        GameObject.FindGameObjectWithTag("GC").GetComponent<GameController>().ShowGameLoseDialogue();
        return "the player dies";
    }

    static string Show(string name)
    {
        // Unlike GameObject.Find, this also finds inactive objects, taking the first one with that
        // name, so hidden panels can be inspected.
        GameObject shown = Host.Objects.FirstOrDefault(o => o.name == name);
        if (shown == null) return "no object " + name;
        // activeSelf true with activeInHierarchy false means the object is on but a parent is off,
        // as for resume under the hidden pausePanel.
        string said = name + ": " + (shown.activeInHierarchy ? "active" : shown.activeSelf ? "active, in a hidden parent" : "inactive")
            + ", position " + shown.transform.position + ", rotation " + shown.transform.rotation.eulerAngles;
        if (shown.GetComponent<Text>() != null) said += ", text \"" + shown.GetComponent<Text>().text + "\"";
        if (shown.GetComponent<Image>() != null) said += Invariant($", fill {shown.GetComponent<Image>().fillAmount}");
        if (shown.GetComponent<CharacterDamage>() != null) said += Invariant($", hit points {shown.GetComponent<CharacterDamage>().hitPoints}");
        if (shown.GetComponent<FPSPlayer>() != null) said += Invariant($", hit points {shown.GetComponent<FPSPlayer>().hitPoints}");
        return said;
    }

    /// <summary>What the player sees: the shown objects of GameController, with their texts.</summary>
    public static string Status()
    {
        string scene = SceneManager.GetActiveScene().name;
        GameObject controllerObject = GameObject.FindGameObjectWithTag("GC");
        // Without an active GC object there is no controller to read, as in a scene whose name has
        // no builder.
        if (controllerObject == null) return "scene " + scene + ": empty, this code does not hold it";
        GameController controller = controllerObject.GetComponent<GameController>();
        FPSPlayer player = controller.playerGameobject.GetComponent<FPSPlayer>();
        // Reads GameController's public fields and keeps those holding a single active GameObject.
        // Array fields such as levels or winningTexts fail the as GameObject cast and drop out,
        // and the player and torch are left out because the line reports them separately.
        IEnumerable<string> shown = typeof(GameController).GetFields()
            .Select(field => field.GetValue(controller) as GameObject)
            .Where(o => o != null && o != controller.playerGameobject && o != controller.headTorchLight && o.activeInHierarchy)
            .Select(Described);
        // TT sits under TBG, and a tag search finds only objects active in the hierarchy, so
        // hiding TBG reports the timer as hidden.
        GameObject timer = GameObject.FindGameObjectWithTag("TT");
        // The MessageDialogue object must stay active, since its Text is read without a null
        // check.
        return Invariant($"scene {scene} | level {PlayerPrefs.GetInt(PP.LevelToLoadPrefs)}, unlocked {PlayerPrefs.GetInt(PP.UnlockedLevelPrefs)}")
            + Invariant($" | time scale {Time.timeScale} | volume {AudioListener.volume} | health {player.hitPoints}/{player.maximumHitPoints}")
            + " | fire " + (Pointer.autocheck ? "button" : "auto") + " | torch " + (controller.headTorchLight.GetComponent<Light>().enabled ? "on" : "off")
            + " | zombies " + Zombies().Count() + " | shown: " + string.Join(", ", shown)
            + " | briefing \"" + GameObject.FindGameObjectWithTag("MessageDialogue").GetComponent<Text>().text + "\""
            + " | timer " + (timer == null ? "hidden" : timer.GetComponent<Text>().text);
    }

    /// <summary>
    /// The object's own Text is quoted, and each Text of an active child follows that child's name.
    /// A shown winPanel therefore lists zombieKilled with its text, while the hidden cash counter
    /// is skipped.
    /// </summary>
    static string Described(GameObject shown)
    {
        string[] texts = shown.GetComponentsInChildren<Text>()
            .Select(text => text.gameObject == shown ? "\"" + text.text + "\"" : text.name + " " + text.text).ToArray();
        return texts.Length == 0 ? shown.name : shown.name + " [" + string.Join(", ", texts) + "]";
    }

    /// <summary>The scene "game", as its scene file would lay it out.</summary>
    static void BuildGame()
    {
        // Creation order is search order: Find, the tag searches and Zombies return the earliest
        // match, and GC comes first, so the GC tag finds the controller.
        GameController controller = Make("GC", tag: "GC").AddComponent<GameController>();
        GameObject player = Make("FPS Player", tag: "Player");
        FPSPlayer fpsPlayer = player.AddComponent<FPSPlayer>();
        fpsPlayer.hitPoints = fpsPlayer.maximumHitPoints = 100f;
        // The player's Collider is what touch needs when FPS Player is the entering object.
        player.AddComponent<Collider>();
        controller.playerGameobject = player;
        controller.message = Make("message", active: false);
        controller.tutorialPanel = Make("tutorialPanel", active: false);
        controller.loadingScreen = Make("loadingScreen", active: false);
        controller.NoVideoText = Make("NoVideoText", active: false);
        controller.tipsBack = Make("tipsBack", active: false);
        controller.onRewardClick = Make("onRewardClick", active: false);
        controller.onRewardFail = Make("onRewardFail", active: false);
        controller.onRewardSuccess = Make("onRewardSuccess", active: false);
        // Only the three reward tips get a Text, so Status lists their words when they are shown.
        foreach (GameObject tip in new[] { controller.onRewardClick, controller.onRewardFail, controller.onRewardSuccess }) tip.AddComponent<Text>();
        controller.autoshoot = Make("autoshoot", active: false);
        controller.manualshoot = Make("manualshoot");
        controller.firebutton = Make("firebutton");
        controller.healthButton = Make("healthButton");
        controller.headTorchLight = Make("headTorchLight");
        controller.headTorchLight.AddComponent<Light>();
        // The torch and pause buttons are not stored on the controller; Click reaches them by
        // name.
        MakeButton("torch", null);
        MakeButton("pause", null);
        controller.pausePanel = Make("pausePanel", active: false);
        MakeButton("resume", controller.pausePanel);
        MakeButton("mainmenu", controller.pausePanel);
        controller.winBeforePanelImage = Make("winBeforePanelImage", active: false);
        controller.winPanel = Make("winPanel", active: false);
        // zombieKilled starts shown and counts to 8; cash starts hidden, with 12 as its target.
        controller.winningTexts = new[] { MakeCounter("zombieKilled", controller.winPanel, true, 8), MakeCounter("cash", controller.winPanel, false, 12) };
        controller.winNext = MakeButton("cnext", controller.winPanel);
        // The next-level button starts hidden inside the hidden win panel, so Status lists it only
        // after both are activated.
        controller.winNext.SetActive(false);
        MakeButton("replay", controller.winPanel);
        controller.loseBeforePanelImage = Make("loseBeforePanelImage", active: false);
        controller.losePanel = Make("losePanel", active: false);
        controller.loseTexts = new[] { MakeCounter("L", controller.losePanel, true, 3) };
        controller.reviveButton = MakeButton("loserevive", controller.losePanel);
        MakeButton("fnext", controller.losePanel);

        GameObject dialogue = Make("MessageDialogue", tag: "MessageDialogue");
        dialogue.AddComponent<Text>();
        dialogue.AddComponent<brefingText>();
        Make("TT", Make("TBG", tag: "TBG"), tag: "TT").AddComponent<Text>();
        Make("BZH", tag: "BZH").AddComponent<Image>();

        // The prefabs stay outside the scene, so their behaviours never run. The CharacterDamage
        // added here is copied into each clone, hit points included.
        GameObject[] zombiePrefabs = { Host.Prefab("Walker"), Host.Prefab("Runner") };
        foreach (GameObject prefab in zombiePrefabs) prefab.AddComponent<CharacterDamage>();
        // The tutorial level is Level1 and stays untagged, so the MC tag search only meets Level2
        // to Level20.
        GameObject tutorial = Make("Level1", active: false);
        Level1 level1 = tutorial.AddComponent<Level1>();
        level1.initialPositionOfPlayer = Make("Level1 start", tutorial, position: new Vector3(0f, 0f, 0f));
        level1.objectives = new[] { Make("Objective1", tutorial, false), Make("Objective2", tutorial, false), Make("Objective3", tutorial, false) };
        List<GameObject> levels = new List<GameObject> { tutorial };
        // Worked example for n = 5: start at (50, 0, 0), spawn points at x 55, 60 and 65 with z
        // 20, enemy health 100, 3 + 5 % 4 = 4 zombies, no wave (5 % 3 is 2), timer on (5 % 4 is 1)
        // and a countdown of 25.
        for (int n = 2; n <= 20; n++)
        {
            GameObject levelObject = Make("Level" + n, active: false, tag: "MC");
            Level2 level = levelObject.AddComponent<Level2>();
            level.initialPositionOfPlayer = Make("Level" + n + " start", levelObject, position: new Vector3(10f * n, 0f, 0f));
            level.zombiePositionGameObject = Make("Level" + n + " spawn", levelObject);
            for (int i = 1; i <= 3; i++) Make("Level" + n + " spawn " + i, level.zombiePositionGameObject, position: new Vector3(10f * n + 5f * i, 0f, 20f));
            // Every level gets Walker as its single prefab and both prefabs as its list.
            level.zombiePrefab = zombiePrefabs[0];
            level.zombiePrefabs = zombiePrefabs;
            level.enemyZombieHealth = 50f + 10f * n;
            level.totalZombiesToSpawn = 3 + n % 4;
            level.sendWave = n % 3 == 0;
            level.timerActive = n % 4 == 1;
            level.CountDownTime = 20f + n;
            levels.Add(levelObject);
        }
        // levels[19] is Level20, since levels[0] is Level1, so the Boss is live only while Level20
        // is active.
        GameObject boss = Make("Boss", levels[19], position: new Vector3(200f, 0f, 30f));
        boss.AddComponent<CharacterDamage>().hitPoints = 1000f;
        boss.AddComponent<LastLevelBossZombieHealthManager>();
        controller.levels = levels.ToArray();

        Arrow arrow = Make("Arrow", position: new Vector3(0f, 1f, 0f)).AddComponent<Arrow>();
        arrow.upArrow = Make("ArrowTop", position: new Vector3(0f, 3f, 0f)).transform;
        arrow.downArrow = Make("ArrowBottom").transform;
        arrow.movingUp = true;
        // Up and Down carry only Colliders, so either can be the entering object in touch.
        Make("Up").AddComponent<Collider>();
        Make("Down").AddComponent<Collider>();
        Make("Map").AddComponent<RotatingMap>();
        GameObject hint = Make("Hint");
        hint.AddComponent<Text>().text = "Hint: the torch button lights up dark places.";
        hint.AddComponent<HideMeText>().timeToHide = 3f;
        GameObject deathZone = Make("DeathZone");
        deathZone.AddComponent<Collider>();
        // The message names GameController's lose method, the same one Hurt calls when the player
        // reaches 0 hit points.
        deathZone.AddComponent<MessageSenderToGameController>().messageToSend = "ShowGameLoseDialogue";
    }

    /// <summary>
    /// The default tag Untagged keeps level parts out of the MC and GC searches. Objects made
    /// inactive are still in Host.Objects, so Show can find them.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = "Untagged", Vector3 position = default)
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.SetActive(active);
        made.transform.SetParent(parent == null ? null : parent.transform);
        made.transform.position = position;
        return made;
    }

    static GameObject MakeButton(string name, GameObject parent)
    {
        GameObject button = Make(name, parent);
        button.AddComponent<Button>();
        return button;
    }

    /// <summary>
    /// Adds the AudioSource and the counting script before the Text, then returns the Text for the
    /// controller's text arrays.
    /// </summary>
    static Text MakeCounter(string name, GameObject panel, bool active, int numberToReach)
    {
        GameObject counter = Make(name, panel, active);
        counter.AddComponent<AudioSource>();
        counter.AddComponent<textCountingScript>().NumberToReach = numberToReach;
        return counter.AddComponent<Text>();
    }
}
