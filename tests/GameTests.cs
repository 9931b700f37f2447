/*
 * Drives the game without input devices by passing command strings to Program.Start and
 * Program.Command, then checks GameManager.instance fields, spawned AIBehaviour units and
 * PlayerPrefs. xUnit builds a new GameTests object for each test, so the constructor clears saved
 * prefs and redirects the console before any scene starts. The Interstitials counter later reads
 * that captured console text. Place and SandboxWin compose common command sequences. Tests run one
 * at a time because they share static game state, the console and PlayerPrefs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as example/ starts it: its scene, its commands, one frame after each.</summary>
public class GameTests
{
    /// <summary>
    /// Collects everything written to Console during one test, so interstitial ads can be counted
    /// from their "[ad] interstitial" lines.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Runs before every test. Deleting PlayerPrefs resets unlocked missions, diamonds and potion
    /// charges to their defaults. Redirecting Console means each test counts only its own ads.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        System.Console.SetOut(output);
    }

    /// <summary>
    /// Read on every use because a restart or scene load replaces the GameManager instance, as the
    /// restart test asserts.
    /// </summary>
    static GameManager Game => GameManager.instance;
    /// <summary>
    /// The tests treat this blur on the main camera as the sign that a menu or panel is covering
    /// the field.
    /// </summary>
    static bool Blurred => Camera.main.GetComponent<BlurOptimized>().enabled;
    /// <summary>
    /// Tag "Player" marks human troops and "Enemy" marks orcs. Units that have been destroyed are
    /// not found.
    /// </summary>
    static AIBehaviour[] Units(string tag) => Object.FindObjectsOfType<AIBehaviour>().Where(u => u.tag == tag).ToArray();
    /// <summary>
    /// Splitting on the marker gives one more piece than there are matches. Three ads give four
    /// pieces, so the count is 3.
    /// </summary>
    int Interstitials => output.ToString().Split("[ad] interstitial").Length - 1;

    static void Run(params string[] lines)
    {
        // Lines run strictly in order, so a "wait" only sees the effects of commands listed before
        // it.
        foreach (var line in lines) Program.Command(line);
    }

    static void Place(string side, int type, params string[] taps)
    {
        // The side and type must be chosen first, because a tap with nothing selected places no
        // unit. Taps are "x z" field coordinates: "-5 -5" puts a unit at (-5, 0, -5).
        Run(side + " " + type);
        foreach (var at in taps) Run("tap " + at);
    }

    /// <summary>A sandbox battle of one dark mage against one orc footman, won by the humans.</summary>
    static void SandboxWin()
    {
        // A type 6 troop at z -5 against an orc type 0 at z 3. Three seconds is long enough for
        // the humans to win.
        Program.Start("sandbox");
        Place("troop", 6, "0 -5");
        Place("orc", 0, "0 3");
        Run("fight", "wait 3");
    }

    [Fact]
    public void MissionsOpenOnTheHighestUnlockedMission()
    {
        // Mission index 10 is shown as "Mission 11". The Rus flag makes the game start with
        // Russian labels.
        PlayerPrefs.SetInt("currentMission", 10);
        PlayerPrefs.SetInt("Rus", 1);
        Program.Start("missions");
        Assert.Equal("Миссия 11 : Новые Земли", Game.missionText.text);
        Assert.True(Game.missionPanel.activeSelf && Game.missions[10].activeSelf && Blurred);
        // Index 10 brings 12 enemies and 3500 gold. Index 9, browsed in the next test, brings 11
        // enemies and 3250.
        Assert.Equal(12, Units("Enemy").Length);
        Assert.Equal(3500, Game.currentMoney);
        Assert.True(Game.terrains[1].activeSelf && !Game.terrains[0].activeSelf && Game.darkWizard.activeSelf && Game.darkOrc.activeSelf);

        Run("btn play");
        Assert.True(Game.noteChanges.activeSelf && Game.specialPanel.activeSelf && !Game.infernaryPanel.activeSelf);
    }

    [Fact]
    public void BrowsingLocksLaterMissionsAndMovesTheTerrain()
    {
        PlayerPrefs.SetInt("currentMission", 10);
        Program.Start("missions");
        // Next moves to index 11, which is past the highest unlocked mission, so play is refused
        // and the panel stays open.
        Run("btn Next", "btn play");
        Assert.Equal("Complete previous missions first!", Game.missionText.text);
        Assert.True(Game.missionPanel.activeSelf);

        // Two Prevs go from index 11 back to index 9, which is titled "Mission 10". The terrain
        // switches from the second field to the first.
        Run("btn Prev", "btn Prev");
        Assert.Equal("Mission 10 : Dark Shaman", Game.missionText.text);
        Assert.Equal(3250, Game.currentMoney);
        Assert.Equal(11, Units("Enemy").Length);
        Assert.True(Game.terrains[0].activeSelf && !Game.terrains[1].activeSelf);
    }

    [Fact]
    public void PlayingTheFirstMissionSetsAdRewardsAndRunsTheTutorial()
    {
        Program.Start("missions");
        Run("btn play");
        Assert.False(Game.missionPanel.activeSelf);
        Assert.Equal("+ 150", Game.rewardAdCoins.text);
        Assert.Equal("+ 2", Game.rewardAdtroops.text);
        // Each of the first three tuto presses hides one tutorial page while the panel and blur
        // stay. The fourth press closes the panel and removes the blur.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Game.tutorPanel.activeSelf && Blurred);
            Run("btn tuto");
            Assert.False(Game.tutorials[i].activeSelf);
        }
        Assert.True(Game.tutorPanel.activeSelf);
        Run("btn tuto");
        Assert.False(Game.tutorPanel.activeSelf || Blurred);
    }

    [Fact]
    public void SandboxGivesEachSideItsGoldAndCap()
    {
        Program.Start("sandbox");
        // Both sides get the same 3500 gold and the same cap of 35 units. No ad buttons are
        // offered in sandbox.
        Assert.Equal("3500 $", Game.money.text);
        Assert.Equal("3500 $", Game.goldOrc.text);
        Assert.Equal("0/35", Game.fieldTroops.text);
        Assert.Equal("0/35", Game.possibleOrcs.text);
        Assert.True(Game.enemySelectPanel.activeSelf && Game.possibleOrcsPanel.activeSelf && Game.goldOrc.gameObject.activeSelf);
        Assert.False(Game.watchadBtngold.activeSelf || Game.watchAdBtnTroops.activeSelf || Blurred);
    }

    [Fact]
    public void TapsPlaceTheSelectedTroopOnItsOwnSide()
    {
        Program.Start("sandbox");
        Run("tap -5 -5");
        Assert.Empty(Units("Player"));

        // The tap at "5 5" lies on the orc half, so it is refused and only one mage exists. Type 1
        // costs 3500 - 3350 = 150.
        Place("troop", 1, "-5 -5", "5 5");
        var mage = Assert.Single(Units("Player"));
        Assert.Equal(new Vector3(-5, 0, -5), mage.transform.position);
        Assert.Equal(AIBehaviour.CharacterType.Mage, mage.myCharType);
        Assert.Equal(3350, Game.currentMoney);

        // The orc tap at "-5 -8" lies on the human half and is refused. Orc type 2 costs 3500 -
        // 3420 = 80, and the label shows it only after a short wait.
        Place("orc", 2, "-5 -8", "5 5");
        Assert.Equal(AIBehaviour.CharacterType.Ranged, Assert.Single(Units("Enemy")).myCharType);
        Run("wait 0.1");
        Assert.Equal("3420 $", Game.goldOrc.text);
        Assert.Equal("1/35", Game.fieldTroops.text);
        Assert.Equal("1/35", Game.possibleOrcs.text);
    }

    [Fact]
    public void PriceAndCapRefuseATroop()
    {
        Program.Start("missions");
        // In mission mode the second mage is refused because the gold left, 200, is too little.
        Place("troop", 6, "0 -5", "2 -5");
        Assert.Single(Units("Player"));
        Assert.Equal(200, Game.currentMoney);

        Program.Start("sandbox");
        // Taps a 9 by 4 grid. x = i % 9 * 2 - 9 runs from -9 to 7 and z = -3 - i / 9 * 2 runs from
        // -3 to -9, so i = 10 gives (-7, -5). The 36th tap exceeds the cap of 35, and 35 footmen
        // cost 3500 - 1750 = 1750, which is 50 each.
        Place("troop", 0, Enumerable.Range(0, 36).Select(i => i % 9 * 2 - 9 + " " + (-3 - i / 9 * 2)).ToArray());
        Assert.Equal(35, Units("Player").Length);
        Assert.Equal(1750, Game.currentMoney);
    }

    [Fact]
    public void TroopPanelsShowOneAtATime()
    {
        Program.Start("sandbox");
        var panels = new[] { Game.infernaryPanel, Game.rangedPanel, Game.cavalryPanel, Game.specialPanel, Game.siegePanel,
            Game.infernaryOrc, Game.rangedOrc, Game.cavalryOrcs, Game.speicalOrcs, Game.siegeOrcs };
        var buttons = new[] { "Infernary", "Ranged", "Cavalry", "Special", "Siege", "orcInf", "orcRang", "orcCavalry", "orcSpecial", "orcSiege" };
        // The loop runs backwards so that each press must hide the panel the previous press on the
        // same side opened.
        for (int i = 9; i >= 0; i--)
        {
            Run("btn " + buttons[i]);
            // side is 0 for human buttons 0 to 4 and 5 for orc buttons 5 to 9. For i = 7 only
            // panels 5 to 9 are checked, and only panel 7 may be active, so the other side's open
            // panel is ignored.
            int side = i / 5 * 5;
            Assert.Equal(new[] { i }, Enumerable.Range(side, 5).Where(p => panels[p].activeSelf));
        }
    }

    [Fact]
    public void TheBattleNeedsBothSidesThenBegins()
    {
        Program.Start("sandbox");
        Place("troop", 0, "0 -5");
        // With only humans placed, fight shows a warning and the state stays BeforePlay. The
        // message is gone within 1.6 seconds.
        Run("fight");
        Assert.True(Game.addSomeTroopsTxt.activeSelf);
        Run("wait 1.6");
        Assert.False(Game.addSomeTroopsTxt.activeSelf);
        Assert.Equal(GameManager.GameState.BeforePlay, Game.myGameState);

        Place("orc", 0, "0 5");
        Run("fight");
        Assert.Equal(GameManager.GameState.Playing, Game.myGameState);
        Assert.True(Game.touchpad.activeSelf && Game.pauseBtn.activeSelf);
        Assert.False(Game.infernaryPanel.activeSelf || Game.enemySelectPanel.activeSelf || Game.panelGo.activeSelf);
        // At the start of the fight each lone unit targets the other.
        Assert.Equal(Units("Enemy")[0].transform, Units("Player")[0].target);
        Assert.Equal(Units("Player")[0].transform, Units("Enemy")[0].target);
    }

    [Fact]
    public void TheSidePanelShowsItsPointerOnlyTheFirstTime()
    {
        Program.Start("missions");
        Place("troop", 0, "0 -5");
        Run("btn play", "fight");
        // The first mission fight shows the side panel together with its pointer.
        Assert.True(Game.panelGo.activeSelf && Game.parodomasis.activeSelf);

        Run("btn panelgo");
        Assert.False(Game.parodomasis.activeSelf);
        // The first press plays "Go" and hides the pointer. The second press plays "back".
        Assert.Equal("Go", Game.panelGo.GetComponent<Animator>().state);
        Run("btn panelgo");
        Assert.Equal("back", Game.panelGo.GetComponent<Animator>().state);

        // After a restart reloads the scene, the next fight shows the panel without the pointer.
        Run("btn restart", "btn play");
        Place("troop", 0, "0 -5");
        Run("fight");
        Assert.True(Game.panelGo.activeSelf);
        Assert.False(Game.parodomasis.activeSelf);
    }

    [Fact]
    public void UnitsGoForTheClosestLivingEnemy()
    {
        Program.Start("sandbox");
        Place("troop", 6, "0 -5");
        // The orc at z 1 is nearer to the mage at z -5 than the orc at z 10.
        Place("orc", 0, "0 1", "0 10");
        var mage = Units("Player")[0];
        var near = Units("Enemy")[0];
        var far = Units("Enemy")[1];
        Run("fight");
        Assert.Equal(near.transform, mage.target);
        // Within half a second the near orc dies and the mage retargets the living far one.
        Run("wait 0.5");
        Assert.True(near.dead);
        Assert.Equal(far.transform, mage.target);
        Run("wait 5");
        // Unity's == null is true for destroyed objects, so the dead body has been removed within
        // these five seconds.
        Assert.True(near == null);
        Assert.True(far.dead);
    }

    [Fact]
    public void CastersCastFromAfarAndStrikeUpClose()
    {
        Program.Start("sandbox");
        Place("troop", 1, "0 -5");
        Place("orc", 0, "0 5");
        var mage = Units("Player")[0];
        var footman = Units("Enemy")[0];
        // From range the caster deals 30 per fireball, so one hit leaves the footman at 100 - 30 =
        // 70.
        Run("fight", "wait 1");
        Assert.Equal(30, mage.damage);
        Assert.Equal(70, footman.health);
        Assert.NotNull(GameObject.Find("fireball(Clone)"));

        Run("wait 4");
        // Once the units are in melee, the same unit switches to 15 damage and an attack speed of
        // 1.5.
        Assert.Equal(15, mage.damage);
        Assert.Equal(1.5f, mage.atkspeed);
    }

    [Fact]
    public void ArrowsFlyAnArcAlongTheirFlightAndLandOnTheField()
    {
        Program.Start("sandbox");
        Place("troop", 2, "0 -5");
        Place("orc", 2, "0 4");
        // Both archers have fired within 0.1 seconds.
        Run("fight", "wait 0.1");
        var arrows = new[] { GameObject.Find("arrow(Clone)"), GameObject.Find("orc arrow(Clone)") };
        foreach (var arrow in arrows)
        {
            var velocity = arrow.GetComponent<Rigidbody>().velocity;
            // Orcs stand at positive z and shoot toward negative z, so the sign flip makes both
            // checks mean "rising and heading for the enemy".
            Assert.True(velocity.y > 0 && velocity.z * (arrow.GetComponent<Arrow>().orc ? -1 : 1) > 0);
            // The arrow's forward axis must match its normalised velocity to within 0.01, so the
            // model turns along its arc.
            Assert.True(Vector3.Distance(arrow.transform.rotation * new Vector3(0, 0, 1), velocity * (1 / velocity.magnitude)) < 0.01f);
        }
        Run("wait 4");
        // Every arrow is destroyed within four seconds after landing.
        Assert.All(arrows, arrow => Assert.True(arrow == null));
    }

    [Fact]
    public void WinningAMissionUnlocksTheNextAndPaysForItsIndex()
    {
        Program.Start("missions");
        Run("btn play");
        Place("troop", 6, "-7 -5");
        // Eight seconds is enough for the single dark mage to win the first mission.
        Run("fight", "wait 8");
        Assert.True(Game.WinPanel.activeSelf && Game.youEarned.activeSelf);
        // Winning index 0 unlocks index 1, pays 20 diamonds and shows one interstitial.
        Assert.Equal(1, PlayerPrefs.GetInt("currentMission"));
        Assert.Equal(20, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(1, Interstitials);

        Run("btn Next");
        Assert.Equal("Mission 2 : Revenge", Game.missionText.text);
        Assert.Equal(1250, Game.currentMoney);
    }

    [Fact]
    public void AReplayPaysAgainButUnlocksNothing()
    {
        PlayerPrefs.SetInt("currentMission", 1);
        // NoAds suppresses interstitials, which is why the count is 0 at the end.
        PlayerPrefs.SetInt("NoAds", 1);
        Program.Start("missions");
        for (int play = 0; play < 2; play++)
        {
            // After a win, restart opens on the highest unlocked mission, index 2, so Prev returns
            // to index 1 to replay it.
            if (play == 1) Run("btn restart", "btn Prev");
            Run("btn play");
            Place("troop", 6, "-7 -5", "-3 -5");
            Run("fight", "wait 8");
            Assert.True(Game.WinPanel.activeSelf);
            Assert.Equal(2, PlayerPrefs.GetInt("currentMission"));
            // Each win of index 1 pays 24 diamonds, giving 24 and then 48. The replay leaves
            // currentMission at 2.
            Assert.Equal(24 * (play + 1), PlayerPrefs.GetInt("Diamonds"));
        }
        Assert.Equal(0, Interstitials);
    }

    [Fact]
    public void SandboxResultsPayOnceAndShowEveryThirdInterstitial()
    {
        // Six wins at 10 diamonds each give 60. Interstitials follow only the third and sixth
        // results, so the count is 2.
        for (int i = 0; i < 6; i++) SandboxWin();
        Assert.True(Game.BattleOverHumanWon.activeSelf);
        Assert.Equal(60, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(2, Interstitials);
    }

    [Fact]
    public void ALossPaysTen()
    {
        Program.Start("missions");
        // This troop is placed before play, and the mission is lost within 20 seconds.
        Place("troop", 4, "0 -5");
        Run("btn play", "fight", "wait 20");
        Assert.True(Game.LosePanel.activeSelf);
        Assert.Equal(10, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(1, Interstitials);

        Program.Start("sandbox");
        Place("troop", 0, "0 -5");
        // An orc type 6 beats the lone footman, showing only the orc victory panel and adding 10
        // diamonds, for 20 in total.
        Place("orc", 6, "0 3");
        Run("fight", "wait 3");
        Assert.True(Game.BattleOverOrcsWon.activeSelf);
        Assert.False(Game.BattleOverHumanWon.activeSelf);
        Assert.Equal(20, PlayerPrefs.GetInt("Diamonds"));
    }

    [Fact]
    public void PauseFreezesTheBattleAndTheMusic()
    {
        Program.Start("sandbox");
        Place("troop", 0, "0 -10");
        Place("orc", 0, "0 10");
        var music = GameObject.Find("music").GetComponent<AudioSource>();
        var footman = Units("Player")[0].transform;
        // Pausing right as the fight begins keeps the footman in place for two seconds and stops
        // the music.
        Run("fight", "btn Pause");
        var at = footman.position;
        Run("wait 2");
        Assert.Equal(at, footman.position);
        Assert.False(music.isPlaying);

        Run("btn closePause", "wait 1");
        Assert.True(music.isPlaying);
        // After resuming, the footman advances more than 2 units in one second and the music plays
        // again.
        Assert.True(footman.position.z > at.z + 2);
    }

    [Fact]
    public void PotionsWorkOnlyWithACharge()
    {
        Program.Start("sandbox");
        Place("troop", 0, "0 -5");
        Place("orc", 6, "0 5", "5 5");
        var footman = Units("Player")[0];
        footman.health = 10;
        // Without a Heal charge the button does nothing.
        Run("btn heal");
        Assert.Equal(10, footman.health);
        PlayerPrefs.SetInt("Heal", 1);
        Run("btn heal");
        // With one charge, heal restores the footman to 100, spends the charge and spawns its
        // light effect.
        Assert.Equal(100, footman.health);
        Assert.Equal(0, PlayerPrefs.GetInt("Heal"));
        Assert.NotNull(GameObject.Find("heallight(Clone)"));

        // A press with no KillOne charge does nothing. One charge then kills exactly one orc, so
        // the second press fails, leaving health values {0, 300}.
        Run("btn killone");
        PlayerPrefs.SetInt("KillOne", 1);
        Run("btn killone", "btn killone");
        Assert.Equal(new[] { 0f, 300 }, Units("Enemy").Select(u => u.health));
    }

    [Fact]
    public void RestartKeepsOneMusicAndMenuLoadsSceneZero()
    {
        Program.Start("sandbox");
        var before = Game;
        Place("troop", 0, "0 -5");
        Run("btn restart");
        // Restart creates a new GameManager and clears placed units. A single DontDestroy object
        // survives and the music keeps playing.
        Assert.NotSame(before, Game);
        Assert.Empty(Units("Player"));
        Assert.Single(Object.FindObjectsOfType<DontDestroy>());
        Assert.True(GameObject.Find("music").GetComponent<AudioSource>().isPlaying);

        // Captured before the menu press because loading scene 0 replaces Game.
        var loading = Game.loadingScreen;
        Run("btn menu");
        Assert.True(loading.activeSelf);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TheJoystickMovesTheCameraWithinItsLimits()
    {
        Program.Start("sandbox");
        var camera = Camera.main.transform;
        Run("move 1 1", "wait 3");
        // Pushing the joystick for three seconds clamps the camera at (30, 17, 30).
        Assert.Equal(new Vector3(30, 17, 30), camera.position);

        Place("troop", 0, "0 -5");
        Place("orc", 0, "0 5");
        Run("fight", "wait 1");
        // Once the battle starts the camera height becomes 3.5. Pushing back for two seconds
        // clamps it at 25.
        Assert.Equal(3.5f, camera.position.y);
        Run("move 0 -1", "wait 2", "move 0 0");
        Assert.Equal(25, camera.position.y);
    }

    [Fact]
    public void LabelsSwitchToRussianAndTheListedOnesBack()
    {
        Program.Start("sandbox", "rus");
        Assert.Equal("Победа!", Game.WinPanel.GetComponent<Text>().text);
        Assert.Equal("Загрузка...", Game.loadingScreen.GetComponent<Text>().text);
        // The menu's Warriors label, which this scene lacks.
        var warriors = new GameObject("Warriors").AddComponent<Text>();
        warriors.text = "Warriors";
        // Appending to alltexts lets the language switch reach the new label.
        Languages.instance.alltexts = Languages.instance.alltexts.Append(warriors).ToArray();
        Run("lang rus");
        Assert.Equal("Воины", warriors.text);

        // Switching to English restores "Loading..." and "Warriors" but leaves the victory label
        // in Russian, so only some labels switch back.
        Run("lang eng");
        Assert.Equal("Loading...", Game.loadingScreen.GetComponent<Text>().text);
        Assert.Equal("Warriors", warriors.text);
        Assert.Equal("Победа!", Game.WinPanel.GetComponent<Text>().text);
    }

    [Fact]
    public void RewardedVideosGiveWhatTheyWereAskedForOnce()
    {
        Program.Start("missions");
        // The gold ad adds 150, giving 1150, and the troops ad raises the cap by 2 to 17.
        // "nothing" changes nothing, and both buttons hide after one use.
        Run("btn play", "ad gold", "ad troops", "ad nothing", "wait 1");
        Assert.Equal(1150, Game.currentMoney);
        Assert.Equal(17, Game.maxTroops[0]);
        Assert.False(Game.watchadBtngold.activeSelf || Game.watchAdBtnTroops.activeSelf);

        Place("troop", 6, "-7 -5");
        Run("fight", "wait 8", "ad multiply", "wait 1");
        // The multiply ad doubles the mission 1 reward of 20 to 40.
        Assert.Equal("+ 40", Game.earnedTxt.text);
        Assert.Equal(40, PlayerPrefs.GetInt("Diamonds"));
    }

    [Fact]
    public void AFailedAdLoadShowsAMessageForASecondAndAHalf()
    {
        Program.Start("missions");
        // The failure callback is called directly. Its message appears after a frame and is hidden
        // again 1.5 seconds later.
        GameObject.Find("AdManager").GetComponent<AdManager>().onRewardedVideoFailedToLoad();
        Run("wait 0.1");
        Assert.True(Game.waitForad.gameObject.activeSelf);
        Assert.Equal("Couldn't play ad", Game.waitForad.text);
        Run("wait 1.5");
        Assert.False(Game.waitForad.gameObject.activeSelf);
    }
}
