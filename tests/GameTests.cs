/*
 * Drives the game by typing text commands through Program.Command, the way a player would, and
 * checks the status line that comes back. Start resets the static state and then starts the scene.
 * Every other helper needs Start to have been called first. Type and Show send commands. Shows and
 * PositionY pick facts out of the returned text. Printed captures console output so that
 * interstitials can be counted. PlayerPrefs, Pointer.autocheck and SuperSDK.clickNextAd are static
 * and shared by all tests, so each test calls Start again before it reuses them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing that the example's scene "game" lets a player do, typed as a player
/// types; then the rules that it rests on.
/// </summary>
public class GameTests
{
    /// <summary>A fresh scene and fresh PlayerPrefs, started as the example starts.</summary>
    static void Start(int displayStatus = 0, int savedLevel = 0)
    {
        // Wiping the prefs keeps one test's saved level and unlocks out of the next; the saved
        // level reaches the game only through Program.Start's argument.
        PlayerPrefs.DeleteAll();
        Pointer.autocheck = false;
        // Clearing the ad flag makes the next interstitial answer "close"; SuperSDK.instl also
        // clears it after each ad, so one click never counts for two ads.
        com.apptutti.ad.SuperSDK.clickNextAd = false;
        Program.Start(displayStatus, savedLevel);
    }

    /// <summary>Types the lines and returns the status line of the last.</summary>
    static string Type(params string[] lines)
    {
        string said = "";
        // Each command's output replaces the previous one, so only the last command's output is
        // kept, and its last line is the status; with no lines at all the result is "".
        foreach (string line in lines) said = Program.Command(line);
        return said.Split('\n').Last();
    }

    /// <summary>
    /// Looks for the name only between "shown: " and the next '|', and the \b anchors keep
    /// "autoshoot" from matching inside a longer object name.
    /// </summary>
    static bool Shows(string status, string name) => Regex.IsMatch(status, @"shown: [^|]*\b" + name + @"\b");

    /// <summary>What the console printed meanwhile: the ads shown and the engine's errors.</summary>
    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        // The finally block restores the real console even when the action throws a failed
        // assertion, so later tests still print normally.
        try { action(); } finally { Console.SetOut(console); }
        return printed.ToString();
    }

    /// <summary>Kills the zombies as they come until the win panel shows.</summary>
    static string WinByKills()
    {
        string status = "";
        // Up to 60 rounds of a killing hit plus one second; the loop stops at the first status
        // that shows winPanel.
        for (int i = 0; i < 60 && !Shows(status, "winPanel"); i++) status = Type("hit 100000", "wait 1");
        // A level that never wins fails here, not in a later step.
        Assert.True(Shows(status, "winPanel"));
        return status;
    }

    /// <summary>The first line of "show NAME": the object itself.</summary>
    static string Show(string name) => Program.Command("show " + name).Split('\n')[0];

    static float PositionY(string name)
    {
        // Takes the second number in "position (x, y", the y coordinate; InvariantCulture parses
        // the dot decimal on any machine locale.
        Match match = Regex.Match(Show(name), @"position \([-\d.]+, ([-\d.]+)");
        return float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
    }

    [Fact]
    public void FirstStartSavesLevel1AndFreezesTheTutorialUntilTheMessageHides()
    {
        Start();
        // Saved level 0 counts as a first start: level 1 is saved, the message freezes time and
        // the briefing stays empty.
        string status = Type("wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt(PP.LevelToLoadPrefs));
        Assert.Contains("time scale 0", status);
        Assert.True(Shows(status, "message"));
        Assert.False(Shows(status, "tutorialPanel"));
        Assert.Contains("briefing \"\"", status);
        Assert.StartsWith("Objective1: active", Show("Objective1"));
        Assert.Equal(0, PlayerPrefs.GetInt("UnlockWeaponNo2"));
        // Hiding the message restarts time and the briefing starts typing; the tutorial panel
        // appears within 0.5 s and is gone two seconds later.
        status = Type("send GC messagehide", "wait 0.4");
        Assert.Contains("time scale 1", status);
        Assert.False(Shows(status, "message"));
        Assert.False(Shows(status, "tutorialPanel"));
        Assert.Contains("briefing \"Welcome", status);
        Assert.True(Shows(Type("wait 0.1"), "tutorialPanel"));
        Assert.False(Shows(Type("wait 2"), "tutorialPanel"));

        // Any saved level skips the message, and only that level's object is active.
        Start(0, 4);
        status = Type("wait 0.1");
        Assert.Contains("time scale 1", status);
        Assert.False(Shows(status, "message"));
        Assert.StartsWith("Level4: active", Show("Level4"));
        Assert.StartsWith("Level1: inactive", Show("Level1"));
    }

    [Fact]
    public void DisplayStatusesPickTheNextHealthAndReviveButtonsTheFireModeAndTheStartAd()
    {
        // Status 1 uses auto fire with no health button; cnext is active, but its parent is
        // hidden.
        Assert.DoesNotContain("interstitial", Printed(() => Start(1, 2)));
        Assert.False(Shows(Program.Status(), "healthButton"));
        Assert.Contains("fire auto", Program.Status());
        Assert.StartsWith("cnext: active, in a hidden parent", Show("cnext"));
        Assert.StartsWith("loserevive: inactive", Show("loserevive"));

        // Status 2 adds the health button and starts in button fire with the auto toggle showing.
        Assert.DoesNotContain("interstitial", Printed(() => Start(2, 2)));
        string status = Program.Status();
        Assert.True(Shows(status, "healthButton"));
        Assert.Contains("fire button", status);
        Assert.True(Shows(status, "firebutton") && Shows(status, "autoshoot") && !Shows(status, "manualshoot"));
        Assert.StartsWith("cnext: inactive", Show("cnext"));

        // Only status 3 shows an interstitial at start.
        Assert.Contains("interstitial", Printed(() => Start(3, 2)));
        Assert.Contains("fire button", Program.Status());
    }

    [Fact]
    public void PauseButtonAndEscapeFreezeAndMuteUntilResume()
    {
        Start(0, 2);
        string status = Type("click pause");
        Assert.True(Shows(status, "pausePanel"));
        Assert.Contains("time scale 0 | volume 0", status);
        status = Type("click resume");
        Assert.False(Shows(status, "pausePanel"));
        Assert.Contains("time scale 1 | volume 1", status);
        // Escape has the same effect as the pause button.
        status = Type("key Escape");
        Assert.True(Shows(status, "pausePanel"));
        Assert.Contains("time scale 0 | volume 0", status);
    }

    [Fact]
    public void TorchButtonTurnsTheLightOffAndOn()
    {
        Start(0, 2);
        // Each click toggles the torch.
        Assert.Contains("torch off", Type("click torch"));
        Assert.Contains("torch on", Type("click torch"));
    }

    [Fact]
    public void FireModeSwitchesAndAutoFireIsEarnedWithAnAdClickInStatuses2And3()
    {
        Start(0, 2);
        string status = Type("send GC ManualShooting");
        Assert.Contains("fire button", status);
        Assert.True(Shows(status, "autoshoot") && Shows(status, "firebutton") && !Shows(status, "manualshoot"));
        status = Type("send GC AutoShooting");
        Assert.Contains("fire auto", status);
        Assert.True(Shows(status, "manualshoot") && !Shows(status, "autoshoot") && !Shows(status, "firebutton"));

        // In status 3, switching to auto fire needs the interstitial answered with a click;
        // "close" keeps button fire and shows onRewardFail.
        Start(3, 2);
        status = Type("send GC AutoShooting");
        Assert.Contains("fire button", status);
        Assert.Contains("onRewardFail [\"未点击广告无法解锁自动开火\"]", status);
        status = Type("ad click", "send GC AutoShooting");
        Assert.Contains("fire auto", status);
        Assert.Contains("onRewardSuccess [\"已成功解锁自动开火\"]", status);
        // Once earned, auto fire can be switched off and on again without another ad click.
        Assert.Contains("fire auto", Type("send GC ManualShooting", "send GC AutoShooting"));
    }

    [Fact]
    public void AdRewardsRefillHealthThreeTimesAndReviveTheLostPlayer()
    {
        Start(2, 2);
        // The refill only succeeds after an ad click; the success tips disappear a second later.
        string status = Type("hurt 40", "ad click", "send GC RestoreHealth");
        Assert.Contains("health 100/100", status);
        Assert.True(Shows(status, "tipsBack") && Shows(status, "onRewardSuccess"));
        status = Type("wait 1");
        Assert.False(Shows(status, "tipsBack") || Shows(status, "onRewardSuccess"));
        // Without a click the refill fails and health stays at 100 − 40 = 60.
        status = Type("hurt 40", "send GC RestoreHealth");
        Assert.Contains("health 60/100", status);
        Assert.Contains("onRewardFail [\"未点击广告无法血量加满\"]", status);
        // Refills two and three: the button still shows after the second and hides after the
        // third, so there are three refills in all.
        Assert.True(Shows(Type("ad click", "send GC RestoreHealth"), "healthButton"));
        status = Type("ad click", "send GC RestoreHealth");
        Assert.False(Shows(status, "healthButton"));

        // At zero health the lose panel opens two seconds later and time freezes.
        status = Type("wait 1", "hurt 100", "wait 2");
        Assert.True(Shows(status, "losePanel"));
        Assert.Contains("time scale 0", status);
        // A clicked ad lets the revive button close the panel, restart time and fill health.
        status = Type("ad click", "click loserevive");
        Assert.False(Shows(status, "losePanel"));
        Assert.Contains("time scale 1", status);
        Assert.Contains("health 100/100", status);
        Assert.Contains("onRewardSuccess [\"已成功复活\"]", status);
        // After a revive, the death zone still loses.
        Assert.True(Shows(Type("touch DeathZone FPS Player", "wait 2"), "losePanel"));
    }

    [Fact]
    public void WinPanelShows2SecondsLaterAndUnlocksOnlyFromTheHighestLevel()
    {
        Start(0, 1);
        // The three objectives of level 1 save level 2 as unlocked at once, but the win panel
        // waits the full two seconds: not at 1.9 s, but at 2.0 s.
        string status = Type("send GC messagehide", "send Level1 UpdateObjective", "send Level1 UpdateObjective", "send Level1 UpdateObjective", "wait 1.9");
        Assert.Equal(2, PlayerPrefs.GetInt(PP.UnlockedLevelPrefs));
        Assert.False(Shows(status, "winPanel"));
        status = Type("wait 0.1");
        Assert.True(Shows(status, "winPanel"));
        Assert.Contains("time scale 0", status);

        // Level 5 is below the unlocked 9, so winning it leaves 9 in place.
        Start(0, 5);
        PlayerPrefs.SetInt(PP.UnlockedLevelPrefs, 9);
        Assert.Contains("timer 0", Type("wait 25"));
        Assert.Equal(9, PlayerPrefs.GetInt(PP.UnlockedLevelPrefs));
    }

    [Fact]
    public void DeathZoneOpensTheLosePanel2SecondsLaterOnce()
    {
        Start(0, 2);
        // Touching twice still gives one lose panel and a single interstitial.
        string status = Type("touch DeathZone FPS Player", "touch DeathZone FPS Player", "wait 1.9");
        Assert.False(Shows(status, "losePanel"));
        string printed = Printed(() => status = Type("wait 0.1"));
        Assert.True(Shows(status, "losePanel"));
        Assert.Contains("time scale 0", status);
        Assert.Single(Regex.Matches(printed, "interstitial"));
    }

    [Fact]
    public void NavigationButtonsReloadTheSceneOnTheSavedLevel()
    {
        Start(0, 14);
        WinByKills();
        // Replay reloads the same level after a loading screen that lasts until the next frame.
        string status = Type("click replay");
        Assert.True(Shows(status, "loadingScreen"));
        status = Type("wait 0.1");
        Assert.Contains("level 14", status);
        Assert.False(Shows(status, "winPanel") || Shows(status, "loadingScreen"));
        WinByKills();
        Assert.True(Shows(Type("click cnext"), "loadingScreen"));
        Assert.Contains("level 15", Type("wait 0.1"));
        Assert.StartsWith("Level15: active", Show("Level15"));
        WinByKills();
        // After level 15, cnext wraps to level 1; the comma keeps "level 1," from matching 14 or
        // 15, and the tutorial message appears again.
        Assert.Contains("level 1,", Type("click cnext"));
        Assert.True(Shows(Type("wait 0.1"), "message"));

        // From the lose panel, fnext reloads the saved level.
        status = Type("send GC messagehide", "touch DeathZone FPS Player", "wait 2", "click fnext");
        Assert.True(Shows(status, "loadingScreen"));
        status = Type("wait 0.1");
        Assert.Contains("level 1,", status);
        Assert.False(Shows(status, "losePanel"));
        // Main menu loads the empty mainmenu scene.
        Assert.True(Shows(Type("send GC messagehide", "click pause", "click mainmenu"), "loadingScreen"));
        Assert.Contains("scene mainmenu: empty", Type("wait 0.1"));
    }

    [Fact]
    public void TutorialObjectivesRunInTurnAndTheLastUnlocksWeapon2AndWins()
    {
        Start();
        Type("send GC messagehide", "wait 3");
        // Each objective clears the briefing and activates the next objective; the third sets
        // UnlockWeaponNo2 to 1 and wins two seconds later.
        string status = Type("send Level1 UpdateObjective");
        Assert.Contains("briefing \"\"", status);
        Assert.StartsWith("Objective1: inactive", Show("Objective1"));
        Assert.StartsWith("Objective2: active", Show("Objective2"));
        Assert.Contains("briefing \"Stay alert", Type("wait 3"));
        Type("send Level1 UpdateObjective");
        Assert.StartsWith("Objective3: active", Show("Objective3"));
        Assert.Equal(0, PlayerPrefs.GetInt("UnlockWeaponNo2"));
        Type("send Level1 UpdateObjective");
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockWeaponNo2"));
        Assert.True(Shows(Type("wait 2"), "winPanel"));
    }

    [Fact]
    public void ZombieLevelsSpawnRefillWaveTimeAndWaitForTheBoss()
    {
        Start(0, 2);
        // Level 2 has 3 zombies by 2.5 s; a 69-point hit leaving 1 means each has 70 hit points.
        Assert.Contains("zombies 3", Type("wait 2.5"));
        Assert.Contains("has 1 hit points left", Program.Command("hit 69"));
        // With all three dead, new zombies appear one at 2.0 s and a second 3 s later.
        string status = Type("hit 1", "hit 1000", "hit 1000", "wait 1.9");
        Assert.Contains("zombies 0", status);
        Assert.Contains("zombies 1", Type("wait 0.1"));
        Assert.Contains("zombies 2", Type("wait 3"));
        // Killing both wins after two seconds.
        Assert.False(Shows(Type("hit 1000", "hit 1000", "wait 1.9"), "winPanel"));
        Assert.True(Shows(Type("wait 0.1"), "winPanel"));

        Start(0, 3);
        // Level 3 spawns waves: 3 zombies at 4 s, 6 by 10 s, and no more after that.
        Assert.Contains("zombies 3", Type("wait 4"));
        Assert.Contains("zombies 6", Type("wait 6"));
        Assert.Contains("zombies 6", Type("wait 6"));

        Start(0, 5);
        // Level 5's timer counts down from 25: 25 − 10 = 15; at 0 the win follows two seconds
        // later.
        Assert.Contains("timer 15", Type("wait 10"));
        status = Type("wait 15", "wait 2");
        Assert.Contains("timer 0", status);
        Assert.True(Shows(status, "winPanel"));

        Start(0, 20);
        // Level 20 starts with 4 zombies; killing three is not enough, and only the last kill
        // brings the win.
        Assert.Contains("zombies 4", Type("wait 2"));
        Assert.Contains("zombies 1", Type("hit 1000", "hit 1000", "hit 1000"));
        Assert.False(Shows(Type("wait 2"), "winPanel"));
        Assert.True(Shows(Type("hit 1000", "wait 2"), "winPanel"));
    }

    [Fact]
    public void BriefingTypesLetterByLetterOnScaledTime()
    {
        Start(0, 2);
        string line = "Zombies are in the streets. Clear them out.";
        // Ten characters after half a second; pausing stops the typing because it runs on scaled
        // time.
        Assert.Contains("briefing \"Zombies ar\"", Type("wait 0.5"));
        Assert.Contains("briefing \"Zombies ar\"", Type("click pause", "wait 2"));
        // Three unpaused seconds finish all 43 characters.
        Assert.Contains("briefing \"" + line + "\"", Type("click resume", "wait 3"));
    }

    [Fact]
    public void WinCountersCountOneAfterAnotherAndTheLoseCounterCountsToo()
    {
        Start(2, 1);
        string printed = Printed(() =>
        {
            // The lose panel's counter reads 3 after 2.5 s.
            Assert.Contains("losePanel [L 3]", Type("send GC messagehide", "hurt 100", "wait 2.5"));
            Type("ad click", "click loserevive", "send Level1 UpdateObjective", "send Level1 UpdateObjective", "send Level1 UpdateObjective", "wait 2");
            List<string> counts = new List<string>();
            // Samples the win panel's bracket text every 0.02 s for 16 frames.
            for (int frame = 0; frame < 16; frame++)
                counts.Add(Regex.Match(Type("wait 0.02"), @"winPanel \[([^\]]*)\]").Groups[1].Value);
            IEnumerable<string> expected = Enumerable.Range(1, 8).Select(n => "zombieKilled " + n)
                .Concat(new[] { "", "5", "10", "15" }.Select(cash => "zombieKilled 8, cash " + cash));
            // Distinct, non-blank samples must count kills 1 to 8 one at a time, then cash 5, 10
            // and 15.
            Assert.Equal(expected, counts.Distinct().Where(c => c != "" && c != "zombieKilled "));
        });
        // The phrase "no receiver" must never appear in the console output.
        Assert.DoesNotContain("no receiver", printed);
    }

    [Fact]
    public void BossBarFollowsTheBossHitPoints()
    {
        Start(0, 20);
        Type("wait 0.1");
        Assert.EndsWith("fill 1", Show("BZH"));
        // Boss fill: 1 − 250/1000 = 0.75, so the boss starts with 1000 hit points.
        Type("hit 250", "wait 0.1");
        Assert.EndsWith("fill 0.75", Show("BZH"));
    }

    [Fact]
    public void ArrowTurnsAtItsTriggersTheMapSpinsAndTheHintHides()
    {
        Start(0, 2);
        // The arrow rises at first, turns down at the Arrow Up trigger and rises again after Arrow
        // Down; the map sits at 62° on x after one second.
        float start = PositionY("Arrow");
        Type("wait 1");
        float up = PositionY("Arrow");
        Assert.True(up > start);
        Assert.EndsWith("rotation (62.00, 0.00, 0.00)", Show("Map"));
        Type("touch Arrow Up", "wait 1");
        float down = PositionY("Arrow");
        Assert.True(down < up);
        Type("touch Arrow Down", "wait 1");
        Assert.True(PositionY("Arrow") > down);
        Start(0, 2);
        // The hint hides between 2.9 s and 3.1 s.
        Type("wait 2.9");
        Assert.StartsWith("Hint: active", Show("Hint"));
        Type("wait 0.2");
        Assert.StartsWith("Hint: inactive", Show("Hint"));
    }
}
