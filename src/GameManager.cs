/*
 * Runs one battle scene. It reads saved progress and the language flag from PlayerPrefs, then sets
 * up either a mission or sandbox mode. A mission has its own gold, troop cap, terrain and layout
 * for its index. Sandbox mode gives each side 3500 gold and a 35-unit cap, and also lets the
 * player place orcs. While the state is BeforePlay, taps become paid unit spawns, and UI buttons
 * reach BtnClicked by string key. BeginBattle switches to Playing once both sides have units, and
 * the public GameWon and GameLost award gems, show result panels and ads, and save the gem total.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Set in every Awake, so after a scene reload it points at the newest manager.
	/// </summary>
	public static GameManager instance = null;

	[Header("UI")]
    public GameObject WinPanel;
    public GameObject LosePanel;
    public GameObject BattleOverHumanWon;
    public GameObject BattleOverOrcsWon;
    public GameObject infernaryPanel;
	public GameObject rangedPanel;
	public GameObject specialPanel;
	public GameObject cavalryPanel;
	public GameObject siegePanel;
	public Text money;
	public GameObject possibleGoldPanel;
	public GameObject loadingScreen;
	public GameObject missionPanel;
	public Text missionText;
	public GameObject addSomeTroopsTxt;
	public Text fieldTroops;
	public GameObject possibleTroopsPanel;
	public GameObject enemySelectPanel;
	public GameObject infernaryOrc;
	public GameObject rangedOrc;
	public GameObject speicalOrcs;
	public GameObject cavalryOrcs;
	public GameObject siegeOrcs;
	public Text possibleOrcs;
	public GameObject possibleOrcsPanel;
	public GameObject possibleOrcsGoldPanel;
	public Text goldOrc;
	public GameObject pauseBtn;
	public GameObject pausePanel;
	public GameObject tutorPanel;
	public GameObject[] tutorials;
	public GameObject[] turnOffUI;
	public GameObject touchpad;
	public GameObject darkWizard;
	public GameObject darkOrc;
	public GameObject noteChanges;
	public GameObject panelGo;
	public GameObject parodomasis;
	public Text healPotTxt;
	public GameObject heallight;
	public GameObject killfx;
	public Text killPottxt;
	public Text rewardAdCoins;
	public Text rewardAdtroops;
	public GameObject watchadBtngold;
	public GameObject watchAdBtnTroops;
	public Text waitForad;
	public GameObject watchAdMultiply;
	public GameObject youEarned;
	public Text earnedTxt;
	public Text earnmultyTxt;

	 [Header("Game")]
	public GameObject[] troops;
	public GameObject[] enemies;
	/// <summary>
	/// Read with currentTroop: prices lines up with troops and orcprices with enemies, so each pair
	/// must keep the same length and order.
	/// </summary>
	public int[] prices;
	public int[] orcprices;
	/// <summary>
	/// missions, missionGold, maxTroops and both name arrays are all indexed by currentMis and must
	/// stay aligned; each name array lists 20 entries.
	/// </summary>
	public GameObject[] missions;
	public int[] missionGold;
	public int[] maxTroops;
	/// <summary>
	/// Index 0 is shown for mission indices 0 to 9 and index 1 for 10 and above.
	/// </summary>
	public GameObject[] terrains;

	
	[Header("Audio")]
	public AudioClip pop;
	

	/// <summary>
	/// Set only in the sandbox branch of Start, where it caps both the human and the orc unit
	/// counts.
	/// </summary>
	private int sandbmaxTroops;
	private int troopsonField;
	/// <summary>
	/// Reduced by each human spawn and reset to missionGold whenever a mission is set up or browsed
	/// to.
	/// </summary>
	[HideInInspector] public int currentMoney;
	private int orcCurrentMoney;
	private int orcsInField;
	private int diamonds;
	/// <summary>
	/// Starts at the saved currentMission value and is moved by Next and Prev.
	/// </summary>
	[HideInInspector] public int currentMis;
	/// <summary>
	/// rwgold and rwtroops are computed when a mission starts in the "play" case.
	/// </summary>
	[HideInInspector] public int rwgold;
	[HideInInspector] public int rwtroops;
	/// <summary>
	/// rewardfromad and reward are filled in by GameWon and GameLost.
	/// </summary>
	[HideInInspector] public int rewardfromad;
	[HideInInspector] public int reward;
	/// <summary>
	/// Null until a unit button calls OnTroopsSpawn or OnEnemyTroopsSpawn, so taps before then
	/// place nothing.
	/// </summary>
	GameObject spawntroop;
	Vector3 pos;

	/// <summary>
	/// Only BeforePlay lets taps spawn units; BeginBattle moves the state to Playing.
	/// </summary>
	public enum GameState  {Playing, GameOver, BeforePlay};
	public GameState myGameState;
	int currentTroop;
	private GameObject mainCam;
	AudioSource audioSource;
	private AdManager admanager;
	private int tutind;
	private string[] missionnames={ "Mission 1 : Beginning" , "Mission 2 : Revenge" ,"Mission 3 : Wrath", "Mission 4 : Battle", 
		"Mission 5 : March", "Mission 6 : Siege", "Mission 7 : Hordes", "Mission 8 : Victory ?", "Mission 9 : Hell", "Mission 10 : Dark Shaman", 
		"Mission 11 : New Lands", "Mission 12 : Resistance", "Mission 13 : Dead Snow", "Mission 14 : Force", "Mission 15 : Crown", 
		"Mission 16 : Arrow Rain", "Mission 17 : Challenge", "Mission 18 : Spear", "Mission 19 : Triangle" , "Mission 20 : Dragon"
        };
    private string[] rusmissionnames = { "Миссия 1 : Разминка", "Миссия 2 : Месть", "Миссия 3 : Гнев", "Миссия 4 : Битва",
        "Миссия 5 : Март", "Миссия 6 : Осада", "Миссия 7 : Орда", "Миссия 8 : Победа ?", "Миссия 9 : Ад", "Миссия 10 : Темный Шаман",
        "Миссия 11 : Новые Земли", "Миссия 12 : Сопротивление", "Миссия 13 : Мертвый снег", "Миссия 14 : Сила", "Миссия 15 : корона",
        "Миссия 16 : Стрелки дождь", "Миссия 17 : вызов", "Миссия 18 : копье", "Миссия 19 : треугольник", "Миссия 20 : треугольник"
    };
    private bool panelGoOpen;
	/// <summary>
	/// Cleared when Prev or Next lands on a locked mission, so "play" then skips the mission setup.
	/// </summary>
	private bool canplay = true;
	/// <summary>
	/// True places human units on non-blocker ground; false places orcs on blocker-tagged ground.
	/// </summary>
	private bool humanspawn = true;
	/// <summary>
	/// Static, so the count survives scene reloads; a sandbox result shows an interstitial on every
	/// third count.
	/// </summary>
	private static int adcounter;

	
	// Use this for initialization
	void Awake()
    {
		// Time.timeScale is global and outlives scene loads, and Pause sets it to 0, so it is
		// reset here before a restart or menu load can leave the game frozen.
		instance = this;
		diamonds = PlayerPrefs.GetInt("Diamonds");
		// Needs a scene object named exactly "AdManager" that carries an AdManager component.
		admanager = GameObject.Find("AdManager").GetComponent<AdManager>();
		Time.timeScale = 1;
		audioSource = GetComponent<AudioSource>();
		mainCam = Camera.main.gameObject;
		myGameState = GameState.BeforePlay;
        troopsonField = 0;
        // The saved value is the highest unlocked mission index, so each scene opens on the newest
        // mission.
        currentMis = PlayerPrefs.GetInt("currentMission");

	}

	void Start()
    {
        // Index 10 and above is mission 11 onward, which shows the dark wizard and dark orc.
        if(currentMis > 9)
        {
            darkWizard.SetActive(true);
            darkOrc.SetActive(true);
        }
		// A value of 1 selects mission mode; any other value, including an unset key read as 0,
		// selects sandbox.
		if ( PlayerPrefs.GetInt("missions") == 1)
        {
			mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;

			// With a saved index at or past the end of missions, nothing is set up and
			// currentMoney stays at its default.
			if ( currentMis < missions.Length)
            {
                if(currentMis > 9)
                {
                    terrains[0].SetActive(false);
                    terrains[1].SetActive(true);
                }
                else
                {
                    terrains[0].SetActive(true);
                    terrains[1].SetActive(false);
                }

				if (PlayerPrefs.GetInt("Rus") == 1)
				{
					missionText.text = rusmissionnames[currentMis];
				}
				else
				{
					missionText.text = missionnames[currentMis];
				}
				missionPanel.SetActive(true);
				missions[currentMis].SetActive(true);
				currentMoney = missionGold[currentMis];

			}
        }
        else
        {
			// Sandbox has no ad rewards, so both ad buttons are hidden and the orc gold and count
			// widgets are shown.
			watchadBtngold.SetActive(false);
			watchAdBtnTroops.SetActive(false);
			mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
			currentMoney = 3500;
			orcCurrentMoney = 3500;
			sandbmaxTroops = 35;
			enemySelectPanel.SetActive(true);
			goldOrc.gameObject.SetActive(true);
			possibleOrcs.gameObject.SetActive(true);
			possibleOrcsGoldPanel.SetActive(true);
			possibleOrcsPanel.SetActive(true);
			
		}
		
	}

    void Update()
    {
        // Potion counts and money are redrawn every frame, so spending in BtnClicked or on spawns
        // shows up at once.
        healPotTxt.text = "" + PlayerPrefs.GetInt("Heal");
        killPottxt.text = "" + PlayerPrefs.GetInt("KillOne");
        money.text = currentMoney + " $";
		goldOrc.text = orcCurrentMoney + " $";
        if (PlayerPrefs.GetInt("missions") == 1)
        {
            fieldTroops.text = troopsonField + "/" + maxTroops[currentMis];
        }
        else
        {
			fieldTroops.text = troopsonField + "/" + sandbmaxTroops;
			possibleOrcs.text = orcsInField + "/"+ sandbmaxTroops;
		}

		if (Input.GetMouseButtonDown(0)){
				if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) 
			{	
				if (myGameState == GameState.BeforePlay)
				{
					Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					// The raycast reaches only 200 units, and pos is written only on a hit. A tap that
					// hits nothing places nothing.
					if (Physics.Raycast(r, out hit, 200.0f) == true){
						pos = hit.point;
					}
					// A tap that misses every collider leaves hit.collider null. A tap on the
					// other side's ground matches neither branch and is ignored.
					if (hit.collider != null && hit.collider.tag != "blocker" && humanspawn)
					{
                        if (PlayerPrefs.GetInt("missions") == 1)
                        {
                            // Example: price 100, money 150, 9 of 10 units on the field. The unit
                            // spawns and leaves money at 50 with 10 units, and the next tap is
                            // refused by both the gold check and the cap check.
                            if (spawntroop != null && currentMoney >= prices[currentTroop] && troopsonField < maxTroops[currentMis])
							{
								++troopsonField;
								currentMoney -= prices[currentTroop];
								Instantiate(spawntroop, pos, new Quaternion(0, 180, 0, 0));
								audioSource.PlayOneShot(pop);
							}
                        }
                        else
                        {
                            if (spawntroop != null && currentMoney >= prices[currentTroop] && troopsonField < sandbmaxTroops)
							{
								++troopsonField;
								currentMoney -= prices[currentTroop];
								Instantiate(spawntroop, pos, new Quaternion(0, 180, 0, 0));
								audioSource.PlayOneShot(pop);
							}
                        }
                    }
					else if (hit.collider != null && hit.collider.tag == "blocker" && !humanspawn)
					{
						// Orc placement is always capped by sandbmaxTroops and paid from
						// orcCurrentMoney, whichever mode is active.
						if (spawntroop != null && orcCurrentMoney >= orcprices[currentTroop] && orcsInField < sandbmaxTroops)
						{
							++orcsInField;
							orcCurrentMoney -= orcprices[currentTroop];
							Instantiate(spawntroop, pos,new Quaternion(0,0,0,0));
							audioSource.PlayOneShot(pop);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// i indexes both troops and prices and switches taps to the human side; the first choice also
	/// hides the noteChanges hint.
	/// </summary>
	public void OnTroopsSpawn(int i){
		currentTroop = i;
		spawntroop = troops[i];
		humanspawn = true;
		if (noteChanges.activeSelf)
		{
			noteChanges.SetActive(false);
		}
	}
	/// <summary>
	/// Shares currentTroop with the human side, so i must index both enemies and orcprices.
	/// </summary>
	public void OnEnemyTroopsSpawn(int i)
	{
		currentTroop = i;
		spawntroop = enemies[i];
		humanspawn = false;
	}

	public void BeginBattle(){
		// Both tags must have at least one unit; otherwise a hint shows for 1.5 seconds.
		if (GameObject.FindGameObjectsWithTag("Player").Length > 0 && GameObject.FindGameObjectsWithTag("Enemy").Length > 0)
		{
			myGameState = GameState.Playing;
			touchpad.SetActive(true);
			pauseBtn.SetActive(true);
			AIBehaviour[] units = FindObjectsOfType<AIBehaviour>();
			foreach (AIBehaviour ab in units)
			{
				// Each unit retargets now that the full opposing army is placed.
				ab.Retarget();
			}
			foreach (GameObject go in turnOffUI)
			{
				go.SetActive(false);
			}
            if (PlayerPrefs.GetInt("missions") == 1)
            {
				panelGo.SetActive(true);
				// "naujas" is 0 only until the first mission battle, so the parodomasis hint shows
				// once per install.
				if (PlayerPrefs.GetInt("naujas") == 0)
				{
					parodomasis.SetActive(true);
					PlayerPrefs.SetInt("naujas", 1);
				}
				
			}
		}
		else
		{
			addSomeTroopsTxt.SetActive(true);
			// Invoke finds the method by its name string, so renaming Turnoferis stops the hint
			// from hiding.
			Invoke("Turnoferis", 1.5f);
			Debug.Log("Add some troops!");
		}
	}
	void Turnoferis()
	{
		addSomeTroopsTxt.SetActive(false);
	}
	/// <summary>
	/// Each case handles one UI button, identified by the string passed in from the button.
	/// </summary>
	public void BtnClicked(string name)
    {
        switch (name)
        {
                case "restart":
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                break;
                case "play":
				if (canplay)
				{
					missionPanel.SetActive(false);

					mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
					// Ad rewards come from the mission values. missionGold 2000 gives 300 gold,
					// and maxTroops 25 gives (int)(2.5 + 1) = 3 troops.
					rwgold = (int)(missionGold[currentMis] * 0.15f);
					rwtroops = (int)(maxTroops[currentMis] * 0.1f+1);
					rewardAdCoins.text = "+ " + rwgold;
					rewardAdtroops.text = "+ " + rwtroops;
				}
				// These checks run even when canplay is false, so the tutorial and note panels
				// depend only on the index.
				if (currentMis == 0)
				{
					
					tutorPanel.SetActive(true);
					mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
				}
				// Index 10 is the first mission on the second terrain; the special panel replaces
				// the infantry panel there.
				if (currentMis == 10)
				{
					
					noteChanges.SetActive(true);
					infernaryPanel.SetActive(false);
					specialPanel.SetActive(true);
				}
                break;
		case "tuto":
			// Each press hides the next page. With 3 pages, presses one to three hide pages 0 to 2
			// and the fourth press closes the panel.
			if (tutind == tutorials.Length)
			{
				tutorPanel.SetActive(false);
				
				mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
			}
			if (tutind < tutorials.Length)
			{
				tutorials[tutind].SetActive(false);
				++tutind;
			}
			break;
		case "menu":
			loadingScreen.SetActive(true);
			SceneManager.LoadScene(0);
			break;
		case "Pause":
			pausePanel.SetActive(true);
			mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
			// Music is found by the object name "music" on both pause and resume.
			GameObject.Find("music").GetComponent<AudioSource>().Pause();
			Time.timeScale = 0;
			break;
		case "closePause":
			pausePanel.SetActive(false);
			GameObject.Find("music").GetComponent<AudioSource>().UnPause();
			mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
			Time.timeScale = 1;
			break;
		// The five human category cases each leave exactly one panel visible.
		case "Ranged":
			infernaryPanel.SetActive(false);
			rangedPanel.SetActive(true);
			specialPanel.SetActive(false);
			cavalryPanel.SetActive(false);
			siegePanel.SetActive(false);
			break;
		case "Infernary":
			infernaryPanel.SetActive(true);
			rangedPanel.SetActive(false);
			specialPanel.SetActive(false);
			cavalryPanel.SetActive(false);
			siegePanel.SetActive(false);
			break;
		case "Cavalry":
			infernaryPanel.SetActive(false);
			rangedPanel.SetActive(false);
			specialPanel.SetActive(false);
			cavalryPanel.SetActive(true);
			siegePanel.SetActive(false);
			break;
		case "Special":
			infernaryPanel.SetActive(false);
			rangedPanel.SetActive(false);
			specialPanel.SetActive(true);
			cavalryPanel.SetActive(false);
			siegePanel.SetActive(false);
			break;
		case "Siege":
			infernaryPanel.SetActive(false);
			rangedPanel.SetActive(false);
			specialPanel.SetActive(false);
			cavalryPanel.SetActive(false);
			siegePanel.SetActive(true);
			break;
			//orc troops
		case "orcInf":
			// The orc category cases work the same way on the orc panels.
			infernaryOrc.SetActive(true);
			rangedOrc.SetActive(false);
			speicalOrcs.SetActive(false);
			cavalryOrcs.SetActive(false);
			siegeOrcs.SetActive(false);
			break;
		case "orcRang":
			infernaryOrc.SetActive(false);
			rangedOrc.SetActive(true);
			speicalOrcs.SetActive(false);
			cavalryOrcs.SetActive(false);
			siegeOrcs.SetActive(false);
			break;
		case "orcCavalry":
			infernaryOrc.SetActive(false);
			rangedOrc.SetActive(false);
			speicalOrcs.SetActive(false);
			cavalryOrcs.SetActive(true);
			siegeOrcs.SetActive(false);
			break;
		case "orcSpecial":
			infernaryOrc.SetActive(false);
			rangedOrc.SetActive(false);
			speicalOrcs.SetActive(true);
			cavalryOrcs.SetActive(false);
			siegeOrcs.SetActive(false);
			break;
		case "orcSiege":
			infernaryOrc.SetActive(false);
			rangedOrc.SetActive(false);
			speicalOrcs.SetActive(false);
			cavalryOrcs.SetActive(false);
			siegeOrcs.SetActive(true);
			break;
		case "Next":
			// Moves at most to the last mission. A mission above the saved unlock level gets a
			// locked message and canplay is cleared. The layout and money stay as they were, but
			// the terrain still switches.
			if (currentMis < missions.Length-1)
			{
				++currentMis;
				if (currentMis <= PlayerPrefs.GetInt("currentMission"))
				{
					if (PlayerPrefs.GetInt("Rus") == 1)
					{
						missionText.text = rusmissionnames[currentMis];
					}
					else
					{
						missionText.text = missionnames[currentMis];
					}
					foreach (GameObject go in missions)
					{
						go.SetActive(false);
					}
					missions[currentMis].SetActive(true);
					currentMoney = missionGold[currentMis];
					canplay = true;
				}
				else
				{
					missionText.text = "Complete previous missions first!";
					canplay = false;
				}
				if (currentMis > 9)
				{
					terrains[0].SetActive(false);
					terrains[1].SetActive(true);
				}
				else
				{
					terrains[0].SetActive(true);
					terrains[1].SetActive(false);
				}
			}
			break;
		case "Prev":
			// Mirrors Next, stopping at index 0; every index from 0 up to the saved value is
			// unlocked.
			if (currentMis > 0)
			{
				--currentMis;
				if (currentMis <= PlayerPrefs.GetInt("currentMission"))
				{
					if (PlayerPrefs.GetInt("Rus") == 1)
					{
						missionText.text = rusmissionnames[currentMis];
					}
					else
					{
						missionText.text = missionnames[currentMis];
					}
					foreach (GameObject go in missions)
					{
						go.SetActive(false);
					}
					missions[currentMis].SetActive(true);
					currentMoney = missionGold[currentMis];
					canplay = true;
				}
				else
				{
					missionText.text = "Complete previous missions first!";
					canplay = false;
				}
				if (currentMis > 9)
				{
					terrains[0].SetActive(false);
					terrains[1].SetActive(true);
				}
				else
				{
					terrains[0].SetActive(true);
					terrains[1].SetActive(false);
				}
			}
			break;
            case "panelgo":
            parodomasis.SetActive(false);
			// Each press flips the panel between its "Go" and "back" animations and hides the
			// first-time hint.
			panelGoOpen = !panelGoOpen;
            if (panelGoOpen)
            {
                panelGo.GetComponent<Animator>().Play("Go");
            }
            else
            {
                panelGo.GetComponent<Animator>().Play("back");
            }
			break;
		case "heal":
                // One charge restores every Player-tagged unit to maxhp; the light effect spawns
                // at the first unit found and lasts 3.5 seconds.
                if(PlayerPrefs.GetInt("Heal") > 0)
                {
                GameObject.Find("healsfx").GetComponent<AudioSource>().Play();
                    GameObject[] playerunits = GameObject.FindGameObjectsWithTag("Player");
					GameObject g = Instantiate(heallight, playerunits[0].transform.position, Quaternion.identity);
					Destroy(g, 3.5f);
				foreach (GameObject player in playerunits)
                    {
                    player.GetComponent<AIBehaviour>().health = player.GetComponent<AIBehaviour>().maxhp;
                    }
                    PlayerPrefs.SetInt("Heal", PlayerPrefs.GetInt("Heal") - 1);
                }
			break;
		case "killone":
                // Needs a charge and at least one Enemy-tagged object before any enemy is scanned.
                if(PlayerPrefs.GetInt("KillOne") > 0 && GameObject.FindGameObjectWithTag("Enemy") != null)
                {
                    GameObject[] enemys = GameObject.FindGameObjectsWithTag("Enemy");
                    foreach (GameObject item in enemys)
                    {
                        if(item.GetComponent<AIBehaviour>().health > 0)
                        {
                        // The break means only the first living enemy takes 300 damage, and only it
                        // costs a charge.
                        item.GetComponent<AIBehaviour>().health -= 300;
						GameObject gg = Instantiate(killfx, item.transform.position, Quaternion.identity);
						Destroy(gg, 0.5f);
						GameObject.Find("dirtexpl").GetComponent<AudioSource>().Play();
						PlayerPrefs.SetInt("KillOne", PlayerPrefs.GetInt("KillOne") - 1);
						break;
                        }
                    }
                }
			break;
		}
	}

	public void GameWon()
    {
		// In mission mode, all three branches pay the same gems and differ only in whether the
		// unlock level rises.
		if (PlayerPrefs.GetInt("missions") == 1)
		{
			// Once the saved level reaches the last index, no further unlock is tried.
			if (missions.Length - 1 > PlayerPrefs.GetInt("currentMission"))
			{
				// The first clear of the newest mission unlocks the next one. Every win pays for the
				// mission's own index: for index 2 that is 20 + 2*4 = 28 gems.
				if (currentMis+1 > PlayerPrefs.GetInt("currentMission"))
				{
					
						Debug.Log(currentMis);
						PlayerPrefs.SetInt("currentMission", PlayerPrefs.GetInt("currentMission") + 1);
						diamonds += 20+currentMis*4;
						earnedTxt.text = "+ " + (20 + currentMis * 4);
						earnmultyTxt.text = "+ " + (20 + currentMis * 4);
				}
				else
				{
						diamonds += 20 + currentMis * 4;
						earnedTxt.text = "+ " + (20 + currentMis * 4);
						earnmultyTxt.text = "+ " + (20 + currentMis * 4);
				}
			}
			else
			{
					diamonds += 20 + currentMis * 4;
					earnedTxt.text = "+ " + (20 + currentMis * 4);
					earnmultyTxt.text = "+ " + (20 + currentMis * 4);
			}
			// Both reward values match the gem amount, for example 28 and 28 at index 2.
			rewardfromad = 20 + currentMis * 4;
			reward = 20 + currentMis * 4;
			WinPanel.SetActive(true);
			// Mission wins show an interstitial every time.
			admanager.ShowIntersitial();
		}
        else
        {
			// Sandbox pays a flat 10 gems, with 20 on the multiplied display; adcounter is shared
			// with GameLost, so any third sandbox result shows an ad.
			adcounter++;
			diamonds += 10;
            BattleOverHumanWon.SetActive(true);
			if (adcounter % 3 == 0)
			{
				admanager.ShowIntersitial();
			}
			earnedTxt.text = "+ " + 10;
			earnmultyTxt.text = "+ " + 20; 
			rewardfromad = 20;
			reward = 10;
        }
		youEarned.SetActive(true);
		mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
		// The in-memory total is saved right away, so the gems survive a restart or menu load.
		PlayerPrefs.SetInt("Diamonds", diamonds);
	}

	public void GameLost()
    {
		// A loss pays 10 gems in both modes; only the panel and the ad frequency differ.
		diamonds += 10;
		if (PlayerPrefs.GetInt("missions") == 1)
		{
			LosePanel.SetActive(true);
			admanager.ShowIntersitial();

		}
        else
        {
			
			adcounter++;
			BattleOverOrcsWon.SetActive(true);
			if (adcounter%3 == 0)
			{
				admanager.ShowIntersitial();
			}
		}
		rewardfromad = 20;
		reward = 10;
		earnmultyTxt.text = "+ " + 20;
		earnedTxt.text = "+ " + 10;
		youEarned.SetActive(true);
		mainCam.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
		PlayerPrefs.SetInt("Diamonds", diamonds);
	}

}
