/*
 * These xUnit tests drive the game's scenes through the host's text commands (load, click, wait,
 * hit), which `Program.Execute` interprets. After each command they inspect the resulting state:
 * active scene objects, UI texts and positions, static fields of the managers, `PlayerPrefs`, and
 * lines the game writes to the console. The constructor resets all of that shared state before
 * every test, and the assembly attribute runs the tests one at a time because they all share it.
 * Most assertions depend on the order of commands and on the waited durations, so changing a wait
 * can move a check before or after the effect it looks for.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using RootMotion.Dynamics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each job in shared/JOBS.md, then the rules they rest on; all through the example's
/// scenes and the host's commands.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Captures everything the game writes to `Console`. `Ads` and the log-line assertions search
    /// this text, so it must be cleared after the constructor's own reset run.
    /// </summary>
    readonly StringWriter _output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one.
    /// </summary>
    public JobTests()
    {
        // Routes scene loads through `Scenes.Build`, so the load commands below depend on this
        // assignment.
        SceneManager.loader = Scenes.Build;
        // Redirected before the reset run so that run's output lands in `_output` and is discarded
        // at the end of the constructor.
        Console.SetOut(_output);
        // The win counts are cleared by the managers' own ReturnToMenu; the other statics are public.
        Run("load Tornado Mode 1v1", "click GameManager, ReturnToMenu", "load Tornado Mode Net", "click GameManager, ReturnToMenu");
        GameManager._isFirstTime = NetworkGameManagerScript._isFirstTime = true;
        GameManager._player1_Mesh = GameManager._player2_Mesh = null;
        GameManager._roundsToWin = NetworkGameManagerScript._roundsToWin = 3;
        // Clears money, purchases, `adsCounter` and `noads`, so every key a test does not set
        // reads back as the `GetInt` default of 0.
        PlayerPrefs.DeleteAll();
        // Without this, lines logged by the reset would count toward `Ads` and the `Contains`
        // checks.
        _output.GetStringBuilder().Clear();
    }

    /// <summary>
    /// Executes the command lines strictly in the given order. Later lines such as `wait` rely on
    /// the effects of earlier ones.
    /// </summary>
    static void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Execute(line);
        }
    }

    /// <summary>Loads a fight, closes the tutorial and plays each round to its end.</summary>
    static void PlayMatch(string scene, params string[] wins)
    {
        // The tutorial only opens on a fight where the first-time flag is still set, so later
        // calls in the same test find no `TutorialSprite`.
        Run("load " + scene);
        if (GameObject.Find("TutorialSprite"))
        {
            Run("click GameManager, StartGame");
        }
        foreach (var win in wins)
        {
            // 3.5 seconds covers the 0.25 s slow-motion start plus the 3.2 s until reload seen in
            // `ARoundWonGoesSlowThenReloadsWithTheScore` (3.45 s in total), so each win has
            // finished before the next command.
            Run("click GameManager, " + win, "wait 3.5");
        }
    }

    /// <summary>
    /// `GameObject.Find` returns only active objects and null otherwise, so these readers throw if
    /// the object is hidden. `Shown` is the one to use for absence.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>
    /// The cast fails for objects without a `RectTransform`, so only UI elements can be passed.
    /// </summary>
    static Vector2 Position(string path) => ((RectTransform)GameObject.Find(path).transform).anchoredPosition;

    static bool Shown(string path) => GameObject.Find(path) != null;

    static PuppetMaster.State Ragdoll(string path) => GameObject.Find(path).GetComponent<PuppetMaster>().state;

    /// <summary>
    /// Counts over everything captured since the constructor, so within one test the expected
    /// numbers are running totals, not per-step counts.
    /// </summary>
    int Ads() => Regex.Matches(_output.ToString(), "Advertisement: showing rewardedVideo").Count;

    [Fact]
    public void SceneStartShowsTheTutorialOnTheFirstFightAndPutsOnTheSkins()
    {
        // The meshes are set before the load so the fight's start picks them up; `Assert.Same`
        // then checks for the same instances, not copies.
        GameManager._player1_Mesh = new Mesh();
        GameManager._player2_Mesh = new Mesh();
        Run("load Sword Mode 1v1", "wait 0.3");

        Assert.Equal(0, Time.timeScale);
        Assert.Equal("1/3", Text("PageNumText"));
        Assert.True(GameObject.Find("TapToPlayText").GetComponent<Text>().color.a < 1);
        Assert.False(Shown("ScoreBG/Player 1 Text") || Shown("JoystickWalk") || Shown("JoystickWalk 2"));
        var music = GameObject.Find("MusicBG").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal(0.1f, music.volume);
        Assert.Same(GameManager._player1_Mesh, GameObject.Find("Mesh 1").GetComponent<SkinnedMeshRenderer>().sharedMesh);
        Assert.Same(GameManager._player2_Mesh, GameObject.Find("Mesh 2").GetComponent<SkinnedMeshRenderer>().sharedMesh);

        // Reloading after `StartGame` shows the tutorial stays closed across scene loads until the
        // constructor sets the first-time flags again.
        Run("click GameManager, StartGame", "load Sword Mode 1v1");
        Assert.False(Shown("TutorialSprite"));
    }

    [Fact]
    public void StartGameClosesTheTutorial()
    {
        Run("load Trap Mode Bot", "click GameManager, StartGame");

        Assert.False(Shown("TutorialSprite"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("ScoreBG/Player 1 Text") && Shown("ScoreBG/Player 2 Text") && Shown("JoystickWalk") && Shown("PauseButton"));
        Assert.Equal(0.4f, GameObject.Find("MusicBG").GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void TutorialPageWrapsAtBothEnds()
    {
        // Going back from page 1 wraps to page 3. Two steps forward then go 3 → 1 → 2, which
        // checks the wrap in the other direction.
        Run("load Tornado Mode 1v1", "click GameManager, TutorialPage, false");
        Assert.Equal("3/3", Text("PageNumText"));
        Assert.True(Shown("TutorialSlides/Slide 3"));
        Assert.False(Shown("TutorialSlides/Slide 1"));

        Run("click GameManager, TutorialPage, true", "click GameManager, TutorialPage, true");
        Assert.Equal("2/3", Text("PageNumText"));
        Assert.True(Shown("TutorialSlides/Slide 2"));
        Assert.False(Shown("TutorialSlides/Slide 1") || Shown("TutorialSlides/Slide 3"));
    }

    [Fact]
    public void GamePausePausesAndResumes()
    {
        // Pausing sets the time scale to 0 and slides `PauseBG` to y 0. Resuming returns it to y
        // 380, the hidden position also checked in the pause-refusal test.
        Run("load CarWars Mode 1v1", "click GameManager, StartGame", "click GameManager, GamePause", "wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Position("PauseBG").y);
        Assert.False(Shown("PauseButton") || Shown("JoystickWalk 2"));

        Run("click GameManager, GamePause", "wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(380, Position("PauseBG").y);
        Assert.True(Shown("PauseButton") && Shown("JoystickWalk 2"));
    }

    [Fact]
    public void ARoundWonGoesSlowThenReloadsWithTheScore()
    {
        // The score label changes at once, before the slow motion and reload that follow.
        Run("load Tornado Mode Bot", "click GameManager, StartGame", "click GameManager, FirstPlayerWin");
        var manager = GameObject.Find("GameManager");
        Assert.Equal("1", Text("ScoreBG/Player 1 Text"));

        Run("wait 0.25");
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Equal(0.002f, Time.fixedDeltaTime, 5);

        Run("wait 3.2");
        // A different `GameManager` object proves the scene was reloaded, while the "1" shows the
        // score survives the reload.
        Assert.NotSame(manager, GameObject.Find("GameManager"));
        Assert.Equal("Tornado Mode Bot", SceneManager.GetActiveScene().name);
        Assert.Equal("1", Text("ScoreBG/Player 1 Text"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheMatchWonShowsTheGameOverPanel()
    {
        // With one round to win, a single win ends the match: the money goes from 5 plus the shown
        // "+ 4" to 9.
        GameManager._roundsToWin = 1;
        PlayerPrefs.SetInt("money", 5);
        PlayMatch("Sword Mode 1v1", "SecondPlayerWin");

        Assert.Equal("Player 2 Win", Text("GameOverBG/WinnerBG/WinnerText"));
        Assert.Equal("0 : 1", Text("GameOverBG/KillCountBG/ScoreText"));
        Assert.Equal("+ 4", Text("GameOverBG/DollarBG/MoneyText"));
        Assert.Equal(0, Position("GameOverBG").y);
        // At match end the joysticks move to x ±200 and `ScoreBG` to y 50.
        Assert.Equal(-200, Position("JoystickWalk").x);
        Assert.Equal(200, Position("JoystickWalk 2").x);
        Assert.Equal(50, Position("ScoreBG").y);
        Assert.Equal(9, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void RestartLevelAndReturnToMenuClearTheScore()
    {
        GameManager._roundsToWin = 1;
        PlayMatch("Sword Mode 1v1", "FirstPlayerWin");
        // `RestartLevel` reloads the same fight with the score back to 0 and normal time.
        Run("click GameManager, RestartLevel");
        Assert.Equal("Sword Mode 1v1", SceneManager.GetActiveScene().name);
        Assert.Equal("0", Text("ScoreBG/Player 1 Text"));
        Assert.Equal(1, Time.timeScale);

        // `ReturnToMenu` also clears the score, checked by loading the fight again from the menu.
        Run("click GameManager, FirstPlayerWin", "wait 3.5", "click GameManager, ReturnToMenu");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Run("load Sword Mode 1v1");
        Assert.Equal("0", Text("ScoreBG/Player 1 Text"));
    }

    [Fact]
    public void NetworkFightConnectsAndJoinsTheRoom()
    {
        // The network scene reports its connection and room join as console lines, which is why
        // the output is searched.
        Run("load Snowballs Mode Net");

        Assert.Contains("connected with game version 1.1", _output.ToString());
        Assert.Contains("joined room Room", _output.ToString());
    }

    [Fact]
    public void MenuStartShowsTheMoneyAndTheShopItsFirstItem()
    {
        PlayerPrefs.SetInt("money", 250);
        Run("load Menu");
        Assert.Equal("250", Text("MoneyBG/MoneyText"));
        Assert.False(Shown("ShopBG"));

        // The shop opens on the first mode and its first item. With 0 in `PlayerPrefs` the item is
        // unbought, so its price and "BUY IT" show.
        Run("click MenuManager, ToShop");
        Assert.False(Shown("MainMenuBG"));
        Assert.Equal("Tornado Mode", Text("ShopBG/ModeBG/ModeName"));
        Assert.Equal("Drunk Vikings", Text("ShopBG/ItemBG/ItemName"));
        Assert.Equal("Two drunk vikings stumble through the tornado.", Text("DescriptBG/Description"));
        Assert.Equal("100", Text("ItemZone/Price"));
        Assert.Equal("BUY IT", Text("BuyButton/Text"));
        Assert.True(Shown("Drunk Viking Tornado"));
    }

    [Fact]
    public void ModeSelectorWrapsThroughTheModes()
    {
        // Button 0 steps back and button 1 forward. The mode order seen across these tests is
        // Tornado, Sword, Snowballs, CarWars, Trap, so back from Tornado wraps to Trap and two
        // steps forward go Trap → Tornado → Sword.
        Run("load Menu", "click MenuManager, ToShop", "click ShopManager, OnModeSelectorPressed, 0");
        Assert.Equal("Trap Mode", Text("ShopBG/ModeBG/ModeName"));
        Assert.Equal("Club", Text("ShopBG/ItemBG/ItemName"));
        Assert.True(Shown("Club Trap"));
        Assert.False(Shown("Drunk Viking Tornado"));

        Run("click ShopManager, OnModeSelectorPressed, 1", "click ShopManager, OnModeSelectorPressed, 1");
        Assert.Equal("Sword Mode", Text("ShopBG/ModeBG/ModeName"));
        Assert.Equal("Axe", Text("ShopBG/ItemBG/ItemName"));
    }

    [Fact]
    public void ItemSelectorWrapsThroughTheModesItems()
    {
        // In Sword mode, stepping back from Axe shows Golden Sword at 500 and stepping forward
        // returns to Axe, with each item's preview shown only while it is selected.
        Run("load Menu", "click MenuManager, ToShop", "click ShopManager, OnModeSelectorPressed, 1",
            "click ShopManager, OnItemSelectorPressed, 0");
        Assert.Equal("Golden Sword", Text("ShopBG/ItemBG/ItemName"));
        Assert.Equal("500", Text("ItemZone/Price"));
        Assert.False(Shown("Axe Sword"));

        Run("click ShopManager, OnItemSelectorPressed, 1");
        Assert.Equal("Axe", Text("ShopBG/ItemBG/ItemName"));
        Assert.True(Shown("Axe Sword"));
    }

    [Fact]
    public void BuyingAnItemOwnsItAndChangesItsModesFight()
    {
        PlayerPrefs.SetInt("money", 130);
        // 130 − 100 leaves 30. A saved value of 1 means bought and in use, so the button offers
        // "NOT USE". A purchase is logged to the console as an analytics line.
        Run("load Menu", "click MenuManager, ToShop", "click ShopManager, BuyPressed");
        Assert.Contains("Analytics: Shop Purchases (Item Name: Drunk Viking Tornado, Money Before Pay: 130)", _output.ToString());
        Assert.Equal("PAID", Text("ItemZone/Price"));
        Assert.Equal("NOT USE", Text("BuyButton/Text"));
        Assert.Equal(1, PlayerPrefs.GetInt("Drunk Viking Tornado"));
        Assert.Equal(30, PlayerPrefs.GetInt("money"));
        // The saved money changes at once, but the menu label only shows the new amount after the
        // two-second wait.
        Assert.NotEqual("30", Text("MoneyBG/MoneyText"));

        Run("wait 2");
        Assert.Equal("30", Text("MoneyBG/MoneyText"));
        Run("load Tornado Mode Bot");
        Assert.True(Shown("DrunkBot Right") && Shown("DrunkBot Left"));
    }

    [Fact]
    public void BackToMenuHidesTheShopAndMovesTheCamera()
    {
        // Leaving the shop swaps the panels and moves the camera back to its fixed menu position
        // and angle.
        Run("load Menu", "click MenuManager, ToShop", "click ShopManager, BackToMenu");

        Assert.False(Shown("ShopBG"));
        Assert.True(Shown("MainMenuBG"));
        var camera = GameObject.Find("Main Camera").transform;
        Assert.Equal((2f, 11f, -5f), (camera.position.x, camera.position.y, camera.position.z));
        Assert.Equal((80f, -90f, 0f), (camera.eulerAngles.x, camera.eulerAngles.y, camera.eulerAngles.z));
    }

    [Fact]
    public void ASnowballOnTheEnemyKillsItAndTheThrowerWins()
    {
        // The hit command lands Player 2's snowball on Player 1's head. The victim's ragdoll dies
        // and the point goes to Player 2 at once. The snowball is gone by 0.3 s.
        Run("load Snowballs Mode 1v1", "click GameManager, StartGame", "hit Snowball 2, Player 1/Ragdoll/Head");

        Assert.Equal(PuppetMaster.State.Dead, Ragdoll("Player 1/Ragdoll"));
        Assert.Equal("1", Text("ScoreBG/Player 2 Text"));
        Assert.Equal("0", Text("ScoreBG/Player 1 Text"));
        Run("wait 0.3");
        Assert.False(Shown("Snowball 2"));
    }

    [Fact]
    public void ASnowballOnTheGroundBurstsAndGoes()
    {
        // A ground hit removes the snowball immediately, plays the snow effect and scores nothing.
        Run("load Snowballs Mode Bot", "click GameManager, StartGame", "hit Snowball 1, Ground");

        Assert.False(Shown("Snowball 1"));
        Assert.True(GameObject.Find("Player 1/Snow FX").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal("0", Text("ScoreBG/Player 1 Text"));
    }

    [Fact]
    public void ASnowballOnAnEnvironmentRagdollKillsIt()
    {
        // The dummy is a ragdoll that is not a player: it dies, but no score changes and Player 2
        // stays alive.
        Run("load Snowballs Mode Bot", "click GameManager, StartGame", "hit Snowball 1, Dummy/Ragdoll/Head");

        Assert.Equal(PuppetMaster.State.Dead, Ragdoll("Dummy/Ragdoll"));
        Assert.Equal(PuppetMaster.State.Alive, Ragdoll("Player 2/Ragdoll"));
        Assert.Equal("0", Text("ScoreBG/Player 1 Text"));
        Run("wait 0.3");
        Assert.False(Shown("Snowball 1"));
    }

    [Fact]
    public void FightStartSwitchesTheModeItemFromTheSavedPurchase()
    {
        // Saved values as used by the shop labels are 0 for not bought, 1 for bought and in use,
        // and 2 for bought but not in use. Only 1 changes a fight's setup, in every mode and every
        // kind of fight.
        foreach (int saved in new[] { 0, 1, 2 })
        {
            bool inUse = saved == 1;
            foreach (var key in new[] { "Drunk Viking Tornado", "Axe Sword", "Prickly Snowball Snowballs", "Police Car CarWars", "Club Trap" })
            {
                PlayerPrefs.SetInt(key, saved);
            }
            foreach (var kind in new[] { "1v1", "Net" })
            {
                Run("load Tornado Mode " + kind);
                Assert.Equal(inUse, Shown("DrunkBot Right"));
                Assert.Equal(inUse, Shown("DrunkBot Left"));
                Run("load Trap Mode " + kind);
                Assert.Equal(inUse, Shown("PowerUp"));
            }
            foreach (var enemy in new[] { "Player 2/Character", "Player 2/AI" })
            {
                // In a bot fight the enemy's weapons sit under `Player 2/AI`, in a 1v1 under
                // `Player 2/Character`, so the scene is chosen to match.
                Run(enemy.EndsWith("AI") ? "load Sword Mode Bot" : "load Sword Mode 1v1");
                foreach (var character in new[] { "Player 1/Character", enemy })
                {
                    Assert.Equal(inUse, Shown(character + "/Weapons/Axe"));
                    Assert.Equal(!inUse, Shown(character + "/Weapons/Sword"));
                }
            }
            Run("load Snowballs Mode 1v1");
            // The prickly choice is also kept in a static, not only in which snowball model is
            // active.
            Assert.Equal(inUse, SnowballScript._isPricklySnowball);
            Assert.Equal(inUse, Shown("Snowball 1/Prickly Snowball") && Shown("Snowball 2/Prickly Snowball"));
            Assert.Equal(!inUse, Shown("Snowball 1/Normal Snowball") && Shown("Snowball 2/Normal Snowball"));
            Run("load CarWars Mode Bot");
            Assert.Equal(inUse, Shown("PoliceCar 1") && Shown("PoliceCar 2"));
            Assert.Equal(!inUse, Shown("Traffic"));
        }
    }

    [Fact]
    public void MoneyEarnedDependsOnTheOpponentAndTheResult()
    {
        // The expected sums fit a per-round reward: a 1v1 gives 4 with one round to win and 8 with
        // two, and a bot win gives 10 with one round and 20 with two, while a bot loss gives 10.
        GameManager._roundsToWin = 2;
        foreach (var (scene, win, earned) in new[] { ("Trap Mode Bot", "FirstPlayerWin", 20), ("Trap Mode Bot", "SecondPlayerWin", 10), ("Trap Mode 1v1", "SecondPlayerWin", 8) })
        {
            PlayerPrefs.SetInt("money", 0);
            PlayMatch(scene, win, win);
            Assert.Equal("+ " + earned, Text("GameOverBG/DollarBG/MoneyText"));
            Assert.Equal(earned, PlayerPrefs.GetInt("money"));
            // Returns to the menu so the next case starts from a zero score.
            Run("click GameManager, ReturnToMenu");
        }
    }

    [Fact]
    public void AdsShowAtMatchEndOnceEnoughRoundsHavePassed()
    {
        // Both managers are set to one round so every win ends a match. Starting from 9, the first
        // match end shows no ad, and the next shows one and resets the counter to 0.
        GameManager._roundsToWin = NetworkGameManagerScript._roundsToWin = 1;
        PlayerPrefs.SetInt("adsCounter", 9);
        PlayMatch("Trap Mode Bot", "FirstPlayerWin");
        Assert.Equal(0, Ads());
        Run("click GameManager, RestartLevel", "click GameManager, FirstPlayerWin", "wait 3.5");
        Assert.Equal(1, Ads());
        Assert.Equal(0, PlayerPrefs.GetInt("adsCounter"));

        // With `noads` set, even a counter of 10 adds no ad, while the reward is still paid.
        PlayerPrefs.SetInt("noads", 1);
        PlayerPrefs.SetInt("adsCounter", 10);
        Run("click GameManager, RestartLevel", "click GameManager, FirstPlayerWin", "wait 3.5");
        Assert.Equal("+ 10", Text("GameOverBG/DollarBG/MoneyText"));
        Assert.Equal(1, Ads());

        PlayerPrefs.SetInt("noads", 0);
        Run("load Trap Mode Net", "click GameManager, StartGame");
        // In the network fight, fourteen restarts and one win add no ad, and one more restart and
        // win adds the second.
        for (int round = 1; round < 15; round++)
        {
            Run("click GameManager, RestartLevel");
        }
        Run("click GameManager, FirstPlayerWin", "wait 3.5");
        Assert.Equal(1, Ads());
        Run("click GameManager, RestartLevel", "click GameManager, FirstPlayerWin", "wait 3.5");
        Assert.Equal(2, Ads());
    }

    [Fact]
    public void PausingIsRefusedOnceTheRoundHasEnded()
    {
        // The 0.1 s wait ends before the 0.25 s point where slow motion sets in, so a time scale
        // of 1 shows the pause was ignored, not just overtaken.
        Run("load Tornado Mode 1v1", "click GameManager, StartGame", "click GameManager, FirstPlayerWin",
            "click GameManager, GamePause", "wait 0.1");

        Assert.Equal(1, Time.timeScale);
        Assert.Equal(380, Position("PauseBG").y);
        Assert.False(Shown("PauseButton"));
    }

    [Fact]
    public void ShopLabelsFollowTheSavedStateAndBuyingChecksTheMoney()
    {
        // The Sword item saved as 1 reads "NOT USE" and the Snowballs item saved as 2 reads "USE".
        // Buying the 200 police car with 150 is refused and leaves every value unchanged.
        PlayerPrefs.SetInt("money", 150);
        PlayerPrefs.SetInt("Axe Sword", 1);
        PlayerPrefs.SetInt("Prickly Snowball Snowballs", 2);
        Run("load Menu", "click MenuManager, ToShop", "click ShopManager, OnModeSelectorPressed, 1");
        Assert.Equal(("PAID", "NOT USE"), (Text("ItemZone/Price"), Text("BuyButton/Text")));
        Run("click ShopManager, OnModeSelectorPressed, 1");
        Assert.Equal(("PAID", "USE"), (Text("ItemZone/Price"), Text("BuyButton/Text")));

        Run("click ShopManager, OnModeSelectorPressed, 1", "click ShopManager, BuyPressed");
        Assert.Equal(("200", "BUY IT"), (Text("ItemZone/Price"), Text("BuyButton/Text")));
        Assert.Equal(0, PlayerPrefs.GetInt("Police Car CarWars"));
        Assert.Equal(150, PlayerPrefs.GetInt("money"));

        // The first press buys the club, bringing 150 down to 70, so it costs 80. The second press
        // switches it from 1 to 2, which shows "USE".
        Run("click ShopManager, OnModeSelectorPressed, 1", "click ShopManager, BuyPressed", "click ShopManager, BuyPressed");
        Assert.Equal(("PAID", "USE"), (Text("ItemZone/Price"), Text("BuyButton/Text")));
        Assert.Equal(2, PlayerPrefs.GetInt("Club Trap"));
        Assert.Equal(70, PlayerPrefs.GetInt("money"));
        Run("wait 2");
        Assert.Equal("70", Text("MoneyBG/MoneyText"));
    }

    [Fact]
    public void PricklySnowballsStickToTheNearestBoneThenGo()
    {
        // Prickly snowballs parent themselves to the matching bone under the character, not the
        // ragdoll. A ground hit makes the snowball kinematic instead of removing it, and both
        // snowballs are gone by 2.1 s.
        PlayerPrefs.SetInt("Prickly Snowball Snowballs", 1);
        Run("load Snowballs Mode Bot", "click GameManager, StartGame", "hit Snowball 2, Dummy/Ragdoll/Head", "hit Snowball 1, Ground");
        Assert.Equal(PuppetMaster.State.Dead, Ragdoll("Dummy/Ragdoll"));
        Assert.Same(GameObject.Find("Dummy/Character/Root/Head").transform, GameObject.Find("Snowball 2").transform.parent);
        Assert.True(GameObject.Find("Snowball 1").GetComponent<Rigidbody>().isKinematic);
        Run("wait 2.1");
        Assert.False(Shown("Snowball 1") || Shown("Snowball 2"));

        // The reload needs no `StartGame`, because the tutorial was already closed earlier in this
        // test. This hit sticks to the pelvis, disables the snowball's collider, plays blood on
        // Player 1 and scores for Player 1.
        Run("load Snowballs Mode Bot", "hit Snowball 1, Player 2/Ragdoll/Pelvis");
        var snowball = GameObject.Find("Snowball 1");
        Assert.Same(GameObject.Find("Player 2/AI/Root/Pelvis").transform, snowball.transform.parent);
        Assert.False(snowball.transform.Find("Normal Snowball").GetComponent<SphereCollider>().enabled);
        Assert.True(GameObject.Find("Player 1/Blood FX").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(PuppetMaster.State.Dead, Ragdoll("Player 2/Ragdoll"));
        Assert.Equal("1", Text("ScoreBG/Player 1 Text"));
    }
}
