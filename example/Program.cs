// The start of the game. It does Unity's part and no more: it builds the battle scene (build index 1)
// as the scene file would hold it, runs frames, and hands typed commands to the methods that the
// scene's buttons and the player's touches call. There is no art: objects are bare.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Main seeds PlayerPrefs and loads build index 1 through Start, whose Build callback fills the
/// scene, then hands each console line to Command until input ends or another scene becomes active.
/// Build makes one object per public GameObject or Text field of GameManager by reflection, labels,
/// hides and nests some of them from the tables below, and keeps them in ui for Show to list. Unit
/// reads the projectile templates, so Build must create them before its first Unit call. Each
/// recognised command, even one that throws, is followed by one frame while scene 1 stays active.
/// </summary>
public static class Program
{
    public const float FrameSeconds = 0.02f;
    const string Commands = "commands: btn NAME, troop I, orc I, tap X Z, fight, ad NAME, lang rus|eng, move H V, wait S, show";

    // Inactive where the game shows them later.
    static readonly string[] hidden = ("WinPanel LosePanel BattleOverHumanWon BattleOverOrcsWon rangedPanel specialPanel cavalryPanel siegePanel " +
        "loadingScreen missionPanel addSomeTroopsTxt enemySelectPanel rangedOrc speicalOrcs cavalryOrcs siegeOrcs possibleOrcs possibleOrcsPanel " +
        "possibleOrcsGoldPanel goldOrc pauseBtn pausePanel tutorPanel touchpad darkWizard darkOrc noteChanges panelGo parodomasis waitForad youEarned").Split(' ');
    /// <summary>
    /// Fields listed here get a Text with this wording even when they hold a GameObject; other Text
    /// fields start with an empty text.
    /// </summary>
    static readonly Dictionary<string, string> labels = new Dictionary<string, string>
    {
        ["WinPanel"] = "Battle Won!", ["LosePanel"] = "Battle lost!", ["BattleOverHumanWon"] = "Humans Won!", ["BattleOverOrcsWon"] = "Orcs Won!",
        ["addSomeTroopsTxt"] = "Add some troops first!", ["pausePanel"] = "Pause", ["loadingScreen"] = "Loading...",
    };
    /// <summary>
    /// Each entry is child:parent, and both names must be keys of ui (GameManager field names or
    /// prefabs), or Build throws KeyNotFoundException.
    /// </summary>
    static readonly string[] children = ("missionText:missionPanel infernaryOrc:enemySelectPanel rangedOrc:enemySelectPanel speicalOrcs:enemySelectPanel " +
        "cavalryOrcs:enemySelectPanel siegeOrcs:enemySelectPanel rewardAdCoins:watchadBtngold rewardAdtroops:watchAdBtnTroops " +
        "earnedTxt:youEarned earnmultyTxt:youEarned watchAdMultiply:youEarned heallight:prefabs killfx:prefabs").Split(' ');
    /// <summary>
    /// The order here is the order of game.tutorials: index 0 is the first step shown.
    /// </summary>
    static readonly string[] tutorialSteps = { "Select troops", "Place troops on battlefield", "Press fight button when you are ready" };

    // For each AIBehaviour.CharacterType: health, damage, seconds between attacks, attack range, speed, price.
    static readonly float[,] stats =
    {
        { 100, 10, 1, 1.5f, 3, 50 }, { 60, 30, 2, 8, 2.5f, 150 }, { 60, 8, 1.5f, 10, 3, 80 }, { 150, 40, 4, 15, 1.5f, 300 },
        { 70, 10, 2, 7, 2.5f, 120 }, { 200, 110, 0.8f, 7, 2.5f, 500 }, { 300, 300, 1.5f, 9, 2.5f, 800 },
    };

    /// <summary>
    /// Keyed by field name, plus "prefabs"; cleared in each Build, so Show lists only the current
    /// scene's objects.
    /// </summary>
    static readonly Dictionary<string, GameObject> ui = new Dictionary<string, GameObject>();
    static GameObject fireball, arrow, orcArrow, rock;

    /// <summary>
    /// The loop ends when input runs out or the game loads a scene other than 1, which Build does
    /// not make.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args);
        string line;
        while (SceneManager.GetActiveScene().buildIndex == 1 && (line = Console.ReadLine()) != null) Command(line);
    }

    /// <summary>Leaves in PlayerPrefs what the menu would ("missions", "rus"), then loads the battle scene.</summary>
    public static void Start(params string[] words)
    {
        // The flag is 1 only when one argument is exactly "missions"; Rus is only ever set here,
        // never cleared, so an earlier value stays for the process.
        PlayerPrefs.SetInt("missions", words.Contains("missions") ? 1 : 0);
        if (words.Contains("rus")) PlayerPrefs.SetInt("Rus", 1);
        SceneManager.sceneBuilder = Build;
        SceneManager.LoadScene(1);
        // This first frame sends Start to the new scene's components before any command is read.
        Engine.Frame(FrameSeconds);
    }

    /// <summary>One typed command, then one frame.</summary>
    public static void Command(string line)
    {
        // Extra spaces are dropped; an empty line has no words, so FirstOrDefault gives null and
        // the default case prints the command list.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var game = GameManager.instance;
        // A missing word throws IndexOutOfRangeException and a bad number FormatException; either
        // is printed with the command list, and the closing frame still runs.
        try
        {
            switch (w.FirstOrDefault())
            {
                case "btn": game.BtnClicked(w[1]); break;
                case "troop": game.OnTroopsSpawn(int.Parse(w[1])); break;
                case "orc": game.OnEnemyTroopsSpawn(int.Parse(w[1])); break;
                // The tap is seen only by the next frame, which this same call runs at its end.
                case "tap": Engine.Tap(Number(w[1]), Number(w[2])); break;
                case "fight": game.BeginBattle(); break;
                case "ad": GameObject.Find("AdManager").GetComponent<AdManager>().LoadRewardBasedAd(w[1]); break;
                // Any other word after lang falls to default; lang with no word throws inside the
                // when clause and is caught below.
                case "lang" when w[1] == "rus": Languages.instance.ChangeToRus(); break;
                case "lang" when w[1] == "eng": Languages.instance.ChangeToEng(); break;
                case "move":
                    // The axes keep these values across frames until the next move; move 0 0 lets
                    // go.
                    CnInputManager.SetAxis("Horizontal", Number(w[1]));
                    CnInputManager.SetAxis("Vertical", Number(w[2]));
                    break;
                case "wait":
                    // Starts at 1 because Command adds a closing frame: wait 1 gives 1 / 0.02 =
                    // 50, so 49 frames here plus that one make one second. Below 0.04 seconds only
                    // the closing frame runs.
                    for (int i = 1; i < Number(w[1]) / FrameSeconds; i++) Engine.Frame(FrameSeconds);
                    break;
                case "show": Show(); break;
                default:
                    Console.WriteLine(Commands);
                    // Returning here skips the closing frame, so an unknown command does not
                    // advance time.
                    return;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message + "\n" + Commands);
        }
        if (SceneManager.GetActiveScene().buildIndex == 1) Engine.Frame(FrameSeconds);
    }

    /// <summary>
    /// Invariant culture, so "1.5" parses the same in every locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Show()
    {
        // Objects that carry a Text are left out here and printed below, one line per active Text.
        Console.WriteLine("panels: " + string.Join(", ", ui.Values.Where(o => o != null && o.activeInHierarchy && o.GetComponent<Text>() == null).Select(o => o.name)));
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>()) Console.WriteLine(t.gameObject.name + ": " + t.text);
        // Unit templates under the hidden prefabs object and units of hidden missions are not
        // listed, as FindObjectsOfType sees only active objects.
        foreach (var u in UnityEngine.Object.FindObjectsOfType<AIBehaviour>())
            Console.WriteLine((u.tag == "Player" ? "human " : "orc ") + u.myCharType + ", health " + u.health + (u.dead ? ", dead" : ""));
        Console.WriteLine("camera at " + Camera.main.transform.position);
    }

    static GameObject Make(string name, GameObject parent = null, Vector3 position = default, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.parent = parent?.transform;
        o.transform.position = position;
        return o;
    }

    static GameObject Hidden(GameObject o)
    {
        o.SetActive(false);
        return o;
    }

    static Text Label(GameObject o, string text, List<Text> texts)
    {
        var t = o.AddComponent<Text>();
        t.text = text;
        texts.Add(t);
        return t;
    }

    /// <summary>
    /// type picks both the stats row and the CharacterType, so it must be 0 to 6. Example: type 1
    /// gives health 60, damage 30, an attack every 2 seconds, and an agent that stops 8 units from
    /// its target at speed 2.5.
    /// </summary>
    static GameObject Unit(int type, bool orc, GameObject parent, Vector3 position)
    {
        var u = Make((orc ? "orc " : "human ") + (AIBehaviour.CharacterType)type, parent, position, orc ? "Enemy" : "Player");
        var agent = u.AddComponent<NavMeshAgent>();
        agent.stoppingDistance = stats[type, 3];
        agent.speed = stats[type, 4];
        u.AddComponent<Animator>();
        u.AddComponent<AudioSource>();
        u.AddComponent<Collider>();
        var ai = u.AddComponent<AIBehaviour>();
        ai.health = stats[type, 0];
        ai.damage = (int)stats[type, 1];
        ai.atkspeed = stats[type, 2];
        ai.myCharType = (AIBehaviour.CharacterType)type;
        ai.fireball = fireball;
        ai.arrowPrefab = orc ? orcArrow : arrow;
        ai.siegeRock = rock;
        return u;
    }

    static void Build(int index)
    {
        if (index != 1)
        {
            Console.WriteLine("Scene " + index + " is the menu, which is not part of this program.");
            return;
        }
        var texts = new List<Text>();
        // 17 up and 20 back, looking 45 degrees down towards +z.
        var camera = Make("Main Camera", null, new Vector3(0, 17, -20), "MainCamera");
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -1, 1));
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraMovement>();
        camera.AddComponent<BlurOptimized>();
        Make("AdManager").AddComponent<AdManager>();
        var music = Make("music");
        music.AddComponent<AudioSource>().Play();
        music.AddComponent<DontDestroy>();
        Make("healsfx").AddComponent<AudioSource>();
        Make("dirtexpl").AddComponent<AudioSource>();
        // Ground boxes 400 wide and 300 deep with their top face at y = 0: the humans' half spans
        // z from -300 to 0, the orcs' half from 0 to 300, so a downward tap ray at (x, z) lands on
        // the half that holds z.
        Make("humans' half", null, new Vector3(0, -5, -150)).AddComponent<Collider>().size = new Vector3(400, 10, 300);
        Make("orcs' half", null, new Vector3(0, -5, 150), "blocker").AddComponent<Collider>().size = new Vector3(400, 10, 300);

        // Templates under this inactive holder get no Awake and no updates; copies made by
        // Instantiate have no parent, so they come alive.
        var prefabs = Hidden(Make("prefabs"));
        fireball = Make("fireball", prefabs);
        rock = Make("rock", prefabs);
        rock.AddComponent<Rigidbody>();
        arrow = Make("arrow", prefabs);
        arrow.AddComponent<Rigidbody>();
        arrow.AddComponent<Arrow>();
        orcArrow = Make("orc arrow", prefabs);
        orcArrow.AddComponent<Rigidbody>();
        orcArrow.AddComponent<Arrow>().orc = true;

        var holder = Make("GameManager");
        holder.AddComponent<AudioSource>();
        var game = holder.AddComponent<GameManager>();
        ui.Clear();
        ui["prefabs"] = prefabs;
        foreach (var f in typeof(GameManager).GetFields().Where(f => f.FieldType == typeof(GameObject) || f.FieldType == typeof(Text)))
        {
            var o = ui[f.Name] = Make(f.Name);
            // A field in labels gets its wording, as WinPanel gets "Battle Won!"; every Text made
            // here also goes into texts.
            var text = f.FieldType == typeof(Text) || labels.ContainsKey(f.Name) ? Label(o, labels.GetValueOrDefault(f.Name, ""), texts) : null;
            f.SetValue(game, f.FieldType == typeof(Text) ? text : o);
            if (hidden.Contains(f.Name)) o.SetActive(false);
        }
        foreach (var pair in children.Select(c => c.Split(':'))) ui[pair[0]].transform.parent = ui[pair[1]].transform;
        ui["panelGo"].AddComponent<Animator>();

        game.tutorials = tutorialSteps.Select(s => Make(s, ui["tutorPanel"])).ToArray();
        for (int i = 0; i < tutorialSteps.Length; i++) Label(game.tutorials[i], tutorialSteps[i], texts);
        game.turnOffUI = new[] { game.infernaryPanel, game.rangedPanel, game.specialPanel, game.cavalryPanel, game.siegePanel, game.enemySelectPanel };
        // Seven templates per side at the origin, array index equal to CharacterType.
        game.troops = Enumerable.Range(0, 7).Select(t => Unit(t, false, prefabs, default)).ToArray();
        game.enemies = Enumerable.Range(0, 7).Select(t => Unit(t, true, prefabs, default)).ToArray();
        game.prices = Enumerable.Range(0, 7).Select(t => (int)stats[t, 5]).ToArray();
        game.orcprices = game.prices.ToArray();
        game.terrains = new[] { Make("terrain 1"), Hidden(Make("terrain 2")) };
        // Twenty missions, each with an orc army that grows by one unit a mission; the special orcs join from the 11th on.
        game.missions = new GameObject[20];
        for (int m = 0; m < 20; m++)
        {
            game.missions[m] = Hidden(Make("Mission " + (m + 1)));
            // Mission m + 1 has m + 2 orcs cycling through the first five types until m reaches
            // 10, then all seven, seven to a row at x = -9 to 9 in steps of 3, rows 3 apart from z
            // = 12. Mission 1 holds types 0 and 1 at x = -9 and -6; Mission 20 holds 21 orcs in
            // rows at z = 12, 15 and 18.
            for (int k = 0; k < m + 2; k++) Unit(k % (m < 10 ? 5 : 7), true, game.missions[m], new Vector3(k % 7 * 3 - 9, 0, 12 + k / 7 * 3));
        }
        // From 1000 gold for Mission 1 to 5750 for Mission 20, with a troop cap of 15 to 34.
        game.missionGold = Enumerable.Range(0, 20).Select(m => 1000 + 250 * m).ToArray();
        game.maxTroops = Enumerable.Range(0, 20).Select(m => 15 + m).ToArray();
        game.pop = new AudioClip();

        // Engine.Load holds back Awake until Build returns, so alltexts, including the tutorial
        // labels, is set before Languages wakes.
        Make("Languages").AddComponent<Languages>().alltexts = texts.ToArray();
    }
}
