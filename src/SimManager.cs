/*
 * Runs a single-player survival session: Start restores saved progress from PlayerPrefs, each
 * physics step drains and refills health, hunger, thirst and energy, and kills, meals and treats
 * become experience and levels for the player and any bonded family. Enemies and snacks come from
 * object pools that fill over several frames. The Get and Return methods hand them out and take
 * them back, and allEnemiesList tracks the ones in play. Timing relies on Invoke and on coroutines
 * started by method name, so later calls often cancel and reschedule earlier ones. UI methods
 * switch NGUI panels, day and night lighting, volume, skins and den or family actions, and save
 * choices back to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SimManager : MonoBehaviour
{
	/// <summary>
	/// Set in Start, not Awake, so it stays null until this component's Start has run.
	/// </summary>
	public static SimManager instance;

	/// <summary>
	/// Hidden at the start of the sleep sequence in PackSleep and shown again by ChangeTimeOfDay.
	/// </summary>
	[SerializeField] private GameObject allGUIObjects;
	
	[SerializeField] private UISlider experienceSlider;
	[SerializeField] private UILabel experienceLabel;
	
	[SerializeField] private UISlider healthSlider;
	[SerializeField] private UISlider hungerSlider;
	[SerializeField] private UISlider thirstSlider;
	[SerializeField] private UISlider energySlider;
	
	/// <summary>
	/// Experience toward the next level. Start overwrites it with the saved value, which reads as 0
	/// when nothing is saved.
	/// </summary>
	private int curExperience = 1;
	/// <summary>
	/// Threshold for the current level, 1000 × (1 + (level − 1) / 2): level 1 needs 1000, level 2
	/// needs 1500 and level 3 needs 2000.
	/// </summary>
	private int experienceToNextLevel = 1000;
	private int curLevel = 1;
	
	/// <summary>
	/// Whole hit points. healthAmount mirrors this as a 0–1 fraction for the slider.
	/// </summary>
	private int curHealth;
	/// <summary>
	/// Scaled by level as 100 × (1 + (level − 1) / 5): level 1 has 100 and level 6 has 200. Start
	/// multiplies this field's current value, so the formula gives these numbers only when Start
	/// runs once.
	/// </summary>
	private int maxHealth = 100;

	/// <summary>
	/// Drain and refill flags read by FixedUpdate. For each stat, the lose branch is checked first,
	/// so losing wins when both flags are set.
	/// </summary>
	private bool loseHealth;
	private bool loseHunger;
	private bool loseThirst;
	private bool loseEnergy;

	/// <summary>
	/// Seconds of grace before a drain starts, used by the StartLosing and happiness Invoke calls.
	/// Energy waits a third of it, about 3.3 s.
	/// </summary>
	private float loseDelay = 10f;

	/// <summary>
	/// Amounts per fixed step on the 0–1 scale. At the default 0.02 s step, loseSpeed empties a
	/// full hunger bar in 25000 steps, about 500 s, and gainSpeed fills an empty bar in about 667
	/// steps, roughly 13 s.
	/// </summary>
	private float loseSpeed = 0.00004f;
	private float gainSpeed = 0.0015f;

	private bool gainHealth;
	private bool gainHunger;
	private bool gainThirst;
	private bool gainEnergy;

	/// <summary>
	/// Stat fractions from 0 to 1 that drive the sliders and the percentage labels. Hunger and
	/// thirst start half full.
	/// </summary>
	private float healthAmount = 1f;
	private float hungerAmount = 0.5f;
	private float thirstAmount = 0.5f;
	private float energyAmount = 1f;

	/// <summary>
	/// Number of filled volume slots. Each change sets AudioListener.volume to volumeLevel / 10, so
	/// 7 gives 0.7.
	/// </summary>
	private int volumeLevel = 10;

	//ABILITY COOLDOWN SPRITES
	[SerializeField] private SkillButton attackCooldownSprite;
	[SerializeField] private SkillButton attack2CooldownSprite;
	[SerializeField] private SkillButton roarCooldownSprite;
	[SerializeField] private SkillButton runCooldownSprite;
	[SerializeField] private SkillButton drinkCooldownSprite;
	[SerializeField] private SkillButton familyHowlCooldownSprite;
	[SerializeField] private SkillButton familyTreatCooldownSprite;
	[SerializeField] private SkillButton familySleepCooldownSprite;

	//INTERACTION OPTIONS
	[SerializeField] private GameObject drinkButton;

	//LOCK-ON TARGET PANEL
	[SerializeField] private GameObject targetPanel;
	[SerializeField] private UISprite targetPicSprite;
	[SerializeField] private UILabel targetNameLabel;
	[SerializeField] private UISlider targetHealthSlider;
	/// <summary>
	/// Set by UpdateTargetEnemy and cleared by LoseTarget. When the panel hides on its timer, this
	/// stays set.
	/// </summary>
	public Transform curTarget;

	//HURT STUFF
	[SerializeField] private TweenAlpha flashSpriteTween;
	[SerializeField] private TweenAlpha damageSpriteTween;

	//TABS
	[SerializeField] private GameObject hudPanel;
	[SerializeField] private GameObject statsPanel;
		
	[SerializeField] private UILabel stats_levelLabel;
	[SerializeField] private UILabel stats_healthLabel;
	[SerializeField] private UILabel stats_hungerLabel;
	[SerializeField] private UILabel stats_thirstLabel;
	[SerializeField] private UILabel stats_energyLabel;
	[SerializeField] private UILabel stats_experienceLabel;
	[SerializeField] private UILabel stats_attackLabel;

	[SerializeField] private UILabel stats_dinosDefeatedLabel;
	[SerializeField] private UILabel stats_dinosEatenLabel;
	[SerializeField] private UILabel stats_eggsEatenLabel;
	[SerializeField] private UILabel stats_bonesFoundLabel;

	[SerializeField] private GameObject mapPanel;
	[SerializeField] private Transform map_PlayerIconTransform;
	[SerializeField] private UISprite denMapIcon;

	[SerializeField] private GameObject infoPanel;

	[SerializeField] private GameObject info_survivalPanel;
	[SerializeField] private GameObject info_dinoInfoPanel;
	[SerializeField] private GameObject info_controlsPanel;

	[SerializeField] private UISprite info_DinoPictureSprite;
	[SerializeField] private UILabel info_DinoNameLabel;
	[SerializeField] private UISlider info_AggressionSlider;
	[SerializeField] private UISlider info_healthSlider;
	[SerializeField] private UISlider info_attackSlider;
	[SerializeField] private UISlider info_speedSlider;

	/// <summary>
	/// Inspector data for one entry of the info panel. The four amounts are copied straight into
	/// slider values.
	/// </summary>
	[System.Serializable]
	public class DinoInfo
	{
		public string dinoName;
		public string dinoPicName;
		public float aggressionAmount = 1f;
		public float healthAmount = 1f;
		public float attackAmount = 1f;  
		public float speedAmount = 1f;
	}

	/// <summary>
	/// Browsed with wraparound through infoDinoIndex by NextDinosaurInfo and LastDinosaurInfo.
	/// </summary>
	[SerializeField] private DinoInfo[] dinosaurInformationArray;

	[SerializeField] private GameObject resetPromptPanel;

	[SerializeField] private GameObject settingsPanel;
	
	[SerializeField] private GameObject[] dualJoysticks;
	[SerializeField] private GameObject singleJoystick;

	[SerializeField] private UISprite[] volumeSprites;

	[SerializeField] private AudioClip volumeUpSoundClip;
	[SerializeField] private AudioClip volumeDownSoundClip;

	[SerializeField] private Transform playerSpawnPoint;
	public PlayerController curPlayer;

	[SerializeField] private Material playerMat;

	[SerializeField] private ParticleSystem rainParticles;
	private bool isRaining;

	//DINOSAUR POOLING
	[SerializeField] private Transform dinoPoolHolder;

	/// <summary>
	/// One pool entry. pooledDinos holds the idle instances and amountInPool counts them; every add
	/// or remove in this class changes both together. GetDinosaurs relies on that count to know an
	/// entry can supply maxToSpawn objects. amountToPool sets how many SpawnEnemyPool creates.
	/// minToSpawn and maxToSpawn bound one GetDinosaurs draw, both inclusive.
	/// </summary>
	[System.Serializable]
	public class Dinosaurs
	{
		public GameObject dinoPrefab;
		public int amountInPool;
		public int minToSpawn = 1;
		public int maxToSpawn = 1;
		public int amountToPool = 5;
		public List<GameObject> pooledDinos = new List<GameObject>();
	}

	/// <summary>
	/// An object's EnemyBehaviorController.enemyIndex must be its entry's position in the array
	/// that matches its EnemyType, because ReturnDinosaur uses it to put the object back.
	/// </summary>
	[SerializeField] private Dinosaurs[] enemyDinosaurList;
	[SerializeField] private Dinosaurs[] snackFishList;
	[SerializeField] private Dinosaurs[] snackHumanList;

	[SerializeField] private GameObject fishSpawnPointHolder;
	[SerializeField] private GameObject enemySpawnPointHolder;
	[SerializeField] private GameObject humanSpawnPointHolder;

	/// <summary>
	/// Used here only to pick random positions for unbonded mates in Start and ResetData.
	/// </summary>
	[SerializeField] private ProximityEnemySpawner[] enemySpawnPoints;

	/// <summary>
	/// Objects currently handed out from any pool. ReactByDistance and ResetDinosaurs walk this
	/// list, and the Return methods and KilledEnemy remove entries from it.
	/// </summary>
	private List<GameObject> allEnemiesList = new List<GameObject>();

	//FOSSILS
	[SerializeField] private GameObject[] fossilPrefabs;
	/// <summary>
	/// Parallel to fossilPrefabs: entry i of one array pairs with entry i of the other.
	/// </summary>
	[SerializeField] private Transform[] fossilSpawnPoints;

	//MESSAGE BOARDS
	[SerializeField] private UILabel announcementLabel;
	/// <summary>
	/// Cached in Start from announcementLabel. MakeAnnouncement needs them, so it cannot run before
	/// Start.
	/// </summary>
	private TweenAlpha announcementLabelAlphaTween;
	private TweenPosition announcementLabelPositionTween;

	[SerializeField] private UILabel experienceGainLabel;
	private TweenAlpha experienceGainLabelAlphaTween;
	private TweenPosition experienceGainLabelPositionTween;

	//DEN INTERACTIONS
	[SerializeField] private GameObject denActions;
	[SerializeField] private GameObject outsideActions;
	[SerializeField] private Transform outsideActionButtonsPanel;
	
	[SerializeField] private GameObject denPanel;
	[SerializeField] private Transform denCenterTransform;

	/// <summary>
	/// Saved as the DenFound key. When set, the player spawns and respawns inside the den.
	/// </summary>
	private bool denIsDiscovered;
	private bool isInDen;

	//PUP1
	[SerializeField] private GameObject breedParticles;
	
	[SerializeField] private GameObject pup1Prefab;
	private GameObject pup1Animal;

	[SerializeField] private GameObject pup1LockedPanel;
	[SerializeField] private GameObject pup1AvailablePanel;
	[SerializeField] private UISlider pup1HappinessSlider;
	[SerializeField] private UILabel pup1_levelLabel;
	[SerializeField] private UILabel pup1_attackLabel;

	/// <summary>
	/// Pup and mate experience mirror the player's: the same threshold formula and a cap at level
	/// 50. They gain only while mateIsBonded is true.
	/// </summary>
	private int pup1CurExperience = 1;
	private int pup1ExperienceToNextLevel = 1000;
	private int pup1CurrentLevel = 1;

	private bool pup1LoseHappiness;
	private bool pup1GainHappiness;
	
	private float pup1HappinessAmount = 0.8f;

	private bool hasPup1;
	/// <summary>
	/// Player levels at which the pup panels unlock in EnteredDen and ShowStatsPanel. The pup2
	/// level is only checked once the pup1 condition passes.
	/// </summary>
	private int pup1UnlockLevel = 5;

	//PUP2
	[SerializeField] private GameObject pup2Prefab;
	private GameObject pup2Animal;

	[SerializeField] private GameObject pup2LockedPanel;
	[SerializeField] private GameObject pup2AvailablePanel;
	[SerializeField] private UISlider pup2HappinessSlider;
	[SerializeField] private UILabel pup2_levelLabel;
	[SerializeField] private UILabel pup2_attackLabel;

	private int pup2CurExperience = 1;
	private int pup2ExperienceToNextLevel = 1000;
	private int pup2CurrentLevel = 1;

	private bool pup2LoseHappiness;
	private bool pup2GainHappiness;
	
	private float pup2HappinessAmount = 0.8f;

	private bool hasPup2;
	private int pup2UnlockLevel = 10;

	// TREATS
	[SerializeField] private GameObject[] treatPrefabs;
	/// <summary>
	/// Three treat kinds. treatPrefabs, treatCountLabels and the FeedTreat methods index the same
	/// slots 0–2, and each count is saved as TreatCount0 to TreatCount2.
	/// </summary>
	private int[] treatCounts = new int[3];

	[SerializeField] private UILabel[] treatCountLabels;

	[SerializeField] private SkillButton[] treatCooldownSprite;

	//MATE STUFF
	[SerializeField] private GameObject bondButton;

	/// <summary>
	/// Every mate exists in the world from the start, and bonding changes its
	/// MateBehaviorController. MateGainLevel updates stats only on index 0, which also supplies the
	/// attack label and the position where new pups appear.
	/// </summary>
	[SerializeField] private GameObject[] mateAnimals;
	[SerializeField] private GameObject mateLockedPanel;
	[SerializeField] private UISlider mateHappinessSlider;
	[SerializeField] private UILabel mate_levelLabel;
	[SerializeField] private UILabel mate_attackLabel;

	private int mateCurExperience = 1;
	private int mateExperienceToNextLevel = 1000;
	private int mateCurrentLevel = 1;

	private bool mateLoseHappiness;
	private bool mateGainHappiness;
	
	private float mateHappinessAmount = 0.8f;

	/// <summary>
	/// mateIsFollowing marks a bond made this session that has not reached the den yet.
	/// mateIsBonded is true once any mate is bonded, whether loaded from the save or new.
	/// </summary>
	private bool mateIsFollowing;
	private bool mateIsBonded;

	//AUDIO
	[SerializeField] private AudioSource rainAudio;

	[SerializeField] private AudioClip collectedFossilSound;
	[SerializeField] private AudioClip levelUPSound;
	[SerializeField] private AudioClip uiClickSound;
	[SerializeField] private AudioClip uiClickSound2;
	[SerializeField] private AudioClip uiClickSound3;
	[SerializeField] private AudioClip breedSound;
	[SerializeField] private AudioClip treatSpawnSound;

	[SerializeField] private UniRate myUnirateHandler;

	//DAY/NIGHT
	[SerializeField] private Light gameDirLight;
	[SerializeField] private Light gamePointLight;

	public bool isDaytime;

	[SerializeField] private Color daytime_fogColor;
	[SerializeField] private Color daytime_AmbientLightColor;
	[SerializeField] private Color daytime_BackgroundColor;

	[SerializeField] private ParticleSystem godRays;

	[SerializeField] private Color nighttime_fogColor;
	[SerializeField] private Color nighttime_AmbientLightColor;
	[SerializeField] private Color nighttime_BackgroundColor;

	//ALTERNATE SKINS
	[SerializeField] private GameObject altAnimalColorsPanel;
	[System.Serializable]
	public class UnlockableItem
	{
		public string name;
		public int lockedUntilLevel;
		public GameObject lockPanel;
		public UILabel itemLabel;
	}
	/// <summary>
	/// Shown by ShowColorsPanel. An item unlocks once curLevel reaches its lockedUntilLevel.
	/// </summary>
	[SerializeField] private UnlockableItem[] colorUnlockables;
	/// <summary>
	/// Indexed by the saved colorIndex in Start and by SetColor1 to SetColor8, which use indices 0
	/// to 7.
	/// </summary>
	[SerializeField] private Texture[] altAnimalColors;
	private int colorIndex;

	//DAMAGE TEXT
	[SerializeField] private HUDText[] damageTexts;

	//FOSSIL PANEL
	[SerializeField] private UISprite[] treasureChestSprites;

	/// <summary>
	/// One flag per chest. SpawnFossils sets it from the saved Fossil keys and CollectFossil sets
	/// it on pickup. OpenChest shows a fact only for found chests.
	/// </summary>
	private bool[] chestsFound = new bool[8];

	//ANIMAL FACT PANEL
	[SerializeField] private GameObject animalFactPanel;

	[SerializeField] private TweenScale animalFactPanelTweenScale;
	[SerializeField] private UILabel animalFactLabel;
	[SerializeField] private UILabel animalFactPanelTitle;

	[SerializeField] private AudioClip showFactSoundClip;

	/// <summary>
	/// Indexed by chest number in ShowAnimalFact, so entry i is the fact behind chest i. There are
	/// eight, one per chestsFound slot.
	/// </summary>
	private string[] animalFacts = {
		"The largest shark in the world is the Whale Shark and it's over 50 feet long!",
		"The smallest shark in the world is the Spined Pygmy Shark and it's only 5 inches long!",
		"Some species of shark have been said to live for over 100 years!",
		"Baby sharks are born with full sets of teeth and leave their parents at an early age.",
		"A shark's skeleton is made up of flexible cartilage instead of bones!",
		"The oldest shark fossils date back to over 400 million years ago!",
		"There was once a giant shark over 60 feet long called the Megalodon!",
		"Sharks constantly shed and replace their teeth, they lose over 25,000 teeth in a lifetime!"
	};

	/// <summary>
	/// Not seconds. The day and night loops add 0.01 per step and wait 0.05 s, so 2 gives 200
	/// steps, at least 10 s.
	/// </summary>
	private float transitionTime = 2f;

	/// <summary>
	/// Order matters: the tween references and the saved level come first because the later steps
	/// read them. Health and the experience threshold are scaled from their field values by the
	/// saved level, e.g. a saved level 3 gives maxHealth 140 and a threshold of 2000.
	/// </summary>
	void Start()
	{
		instance = this;
		
		announcementLabelAlphaTween = announcementLabel.GetComponent<TweenAlpha>();
		announcementLabelPositionTween = announcementLabel.GetComponent<TweenPosition>();
		
		experienceGainLabelAlphaTween = experienceGainLabel.GetComponent<TweenAlpha>();
		experienceGainLabelPositionTween = experienceGainLabel.GetComponent<TweenPosition>();

		// Without a saved level, curLevel keeps its starting value of 1.
		if (PlayerPrefs.HasKey("curLevel")) curLevel = PlayerPrefs.GetInt("curLevel");

		// GetInt returns 0 for a missing key, so a fresh game starts the bar at 0.
		curExperience = PlayerPrefs.GetInt("curExperience");

		maxHealth = Mathf.CeilToInt(maxHealth * (1f + (curLevel - 1) / 5f));
		curHealth = maxHealth;
		
		experienceToNextLevel =  Mathf.CeilToInt(experienceToNextLevel * (1f + (curLevel - 1) / 2f));

		healthSlider.sliderValue = healthAmount;
		hungerSlider.sliderValue = hungerAmount;
		// Only hunger is scheduled here. Thirst starts draining only through PlayerInWater.
		Invoke("StartLosingHunger", loseDelay);
		thirstSlider.sliderValue = thirstAmount;
		energySlider.sliderValue = energyAmount;
		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);

		// The saved skin index is used directly as an array index. A missing key reads as 0.
		playerMat.mainTexture = altAnimalColors[PlayerPrefs.GetInt("colorIndex")];

		// Started by name, so instantiation is spread over frames. The spawn point holders turn on
		// only at its end.
		StartCoroutine("SpawnEnemyPool");

		UpdateExperienceDisplay();
		StartCoroutine("SpawnFossils");

		if (PlayerPrefs.HasKey("DenFound")) denIsDiscovered = true;

		//Treats
		for (int i = 0; i < treatCounts.Length; i++)
		{
			treatCounts[i] = PlayerPrefs.GetInt("TreatCount" + i.ToString());

			treatCountLabels[i].text = treatCounts[i].ToString() + "x";
		}

		//FAMILY THINGS
		var playerTransform = curPlayer.transform;
		//Mate
		if (PlayerPrefs.HasKey("HasMate"))
		{
			// Clamped to 1–50, so a missing key (read as 0) or a value past the cap still gives a
			// valid level. The threshold is then recomputed, e.g. level 4 needs 2500.
			mateCurrentLevel = Mathf.Clamp(PlayerPrefs.GetInt("mateCurrentLevel"), 1, 50);
			mateCurExperience = PlayerPrefs.GetInt("mateCurExperience");
			mateExperienceToNextLevel = Mathf.CeilToInt(1000f * (1f + (mateCurrentLevel - 1) / 2f));

			for (int i = 0; i < mateAnimals.Length; i++)
			{
				// A saved bonded mate appears within 4 units of the player in x and z and resumes
				// bonded mode with stats for the saved level. The others wait at a random spawner.
				if (PlayerPrefs.GetInt("Mate" + i.ToString()) == 1)
				{
					mateAnimals[i].transform.position = new Vector3(Random.Range(playerTransform.position.x - 4f, playerTransform.position.x + 4f), playerTransform.position.y, Random.Range(playerTransform.position.z - 4f, playerTransform.position.z + 4f));
					mateAnimals[i].GetComponent<MateBehaviorController>().SetBondedMode(true);
					mateAnimals[i].GetComponent<MateAggressiveScript>().UpdateStatsForLevel(mateCurrentLevel);
				}
				else
				{
					mateAnimals[i].transform.position = enemySpawnPoints[Random.Range(0, enemySpawnPoints.Length)].transform.position;
				}
			}

			// Set for any saved mate, even if no MateN key matched.
			mateIsBonded = true;
			Invoke("MateStartLosingHappiness", loseDelay);
		}
		else
		{
			foreach (GameObject mate in mateAnimals)
			{
				mate.transform.position = enemySpawnPoints[Random.Range(0, enemySpawnPoints.Length)].transform.position;
			}
		}
		
		//Pup1
		if (PlayerPrefs.HasKey("HasPup1"))
		{
			// Pups are created only when saved, and their experience and level come back from
			// their own keys.
			pup1Animal = (GameObject)Instantiate(pup1Prefab, new Vector3(Random.Range(playerTransform.position.x - 4f, playerTransform.position.x + 4f), playerTransform.position.y, Random.Range(playerTransform.position.z - 4f, playerTransform.position.z + 4f)), Quaternion.identity);

			pup1CurrentLevel = PlayerPrefs.GetInt("pup1CurrentLevel");
			pup1CurExperience = PlayerPrefs.GetInt("pup1CurExperience");
			pup1ExperienceToNextLevel = Mathf.CeilToInt(1000f * (1f + (pup1CurrentLevel - 1) / 2f));

			pup1Animal.GetComponent<MateAggressiveScript>().UpdateStatsForLevel(pup1CurrentLevel);

			hasPup1 = true;
			Invoke("Pup1StartLosingHappiness", loseDelay);
		}

		//Pup2
		if (PlayerPrefs.HasKey("HasPup2"))
		{
			pup2Animal = (GameObject)Instantiate(pup2Prefab, new Vector3(Random.Range(playerTransform.position.x - 4f, playerTransform.position.x + 4f), playerTransform.position.y, Random.Range(playerTransform.position.z - 4f, playerTransform.position.z + 4f)), Quaternion.identity);
			
			pup2CurrentLevel = PlayerPrefs.GetInt("pup2CurrentLevel");
			pup2CurExperience = PlayerPrefs.GetInt("pup2CurExperience");
			pup2ExperienceToNextLevel = Mathf.CeilToInt(1000f * (1f + (pup2CurrentLevel - 1) / 2f));

			pup2Animal.GetComponent<MateAggressiveScript>().UpdateStatsForLevel(pup2CurrentLevel);

			hasPup2 = true;
			Invoke("Pup2StartLosingHappiness", loseDelay);
		}
		
		//weather and time
		if (Random.Range(0, 4) == 0)
		{
			isRaining = true;
			rainParticles.Play();
			rainAudio.Play();
			Debug.Log("make it rain");
		}
		
		// Every session starts in daylight, and the first switch to night comes after 300 s.
		InstantDaytime();

		//if the pride rock is discovered already, make the player's spawn point the den
		if (denIsDiscovered)
		{
			curPlayer.transform.position = denCenterTransform.position;
			curPlayer.transform.eulerAngles = new Vector3(0f, 90f, 0f);
			
			NGUITools.SetActive(denActions, true);
			NGUITools.SetActive(outsideActions, false);

			isInDen = true;

			denMapIcon.spriteName = "houseIcon";
		}


		//joystick/controls setup
		if (PlayerPrefs.GetInt("ControlSettings") == 1)
		{
			SetDualJoysticks();
		}
		else
		{
			SetSingleJoysticks();
		}
		
		// Day and night alternate every 300 s. ChangeTimeOfDay restarts this timer.
		InvokeRepeating("ToggleTimeOfDay", 300f, 300f);

		UpdateStatsPanel();
	}

	/// <summary>
	/// Escape quits. The stats panel text is rebuilt every frame, whether or not it is open.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyDown("escape"))
		{
			Application.Quit();
		}

		UpdateStatsPanel();
	}

	/// <summary>
	/// The transition coroutines are started and stopped by name, because StopCoroutine with a
	/// string only halts coroutines started that way. Stopping the opposite transition keeps two
	/// blends from pulling the colors against each other. Rain is then rolled again.
	/// </summary>
	void ToggleTimeOfDay()
	{
		if (isDaytime)
		{
			StopCoroutine("SetDaytime");
			StartCoroutine("SetNighttime");
		}
		else
		{
			StopCoroutine("SetNighttime");
			StartCoroutine("SetDaytime");
		}

		ChanceForRain();
	}

	/// <summary>
	/// A roll of 0 out of 0–5 turns rain on with a volume fade up. Any other roll stops the
	/// particles and fades the audio out, even when it was not raining.
	/// </summary>
	void ChanceForRain()
	{
		//1 in 6 chance of rain
		if (Random.Range(0, 6) == 0)
		{
			isRaining = true;
			rainParticles.Play();
			rainAudio.Play();
			StartCoroutine(SoftStartAudio(rainAudio));
		}
		else
		{
			isRaining = false;
			rainParticles.Stop();
			StartCoroutine(SoftStopAudio(rainAudio));
		}
	}

	/// <summary>
	/// Each step moves the lights and colors 2% of the remaining way toward the day values. After
	/// 200 steps about 0.98^200 ≈ 1.8% of the gap is left. The directional light turns on at the
	/// start, and the point light turns off only after the loop.
	/// </summary>
	IEnumerator SetDaytime()
	{
		isDaytime = true;

		gameDirLight.enabled = true;

		float curTransitionTime = 0f;
		while (curTransitionTime < transitionTime)
		{
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, daytime_AmbientLightColor, 0.02f);
			RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, daytime_fogColor, 0.02f);
			Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, daytime_BackgroundColor, 0.02f);
			gameDirLight.color = Color.Lerp(gameDirLight.color, daytime_AmbientLightColor, 0.02f);
			gamePointLight.intensity = Mathf.Lerp(gamePointLight.intensity, 0f, 0.02f);

			curTransitionTime += 0.01f;

			yield return new WaitForSeconds(0.05f);
		}

		gamePointLight.enabled = false;
	}

	/// <summary>
	/// Mirror of SetDaytime toward the night values and a point light intensity of 3. The
	/// directional light goes off only when the loop ends.
	/// </summary>
	IEnumerator SetNighttime()
	{
		isDaytime = false;
		gamePointLight.enabled = true;

		float curTransitionTime = 0f;
		while (curTransitionTime < transitionTime)
		{
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, nighttime_AmbientLightColor, 0.02f);
			RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, nighttime_fogColor, 0.02f);
			Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, nighttime_BackgroundColor, 0.02f);
			gameDirLight.color = Color.Lerp(gameDirLight.color, nighttime_AmbientLightColor, 0.02f);
			gamePointLight.intensity = Mathf.Lerp(gamePointLight.intensity, 3f, 0.02f);

			curTransitionTime += 0.01f;

			yield return new WaitForSeconds(0.05f);
		}

		gameDirLight.enabled = false;
	}

	/// <summary>
	/// Sets the end state of a transition at once. Used at startup and by ChangeTimeOfDay.
	/// </summary>
	void InstantDaytime()
	{
		RenderSettings.ambientLight = daytime_AmbientLightColor;
		RenderSettings.fogColor = daytime_fogColor;
		Camera.main.backgroundColor = daytime_BackgroundColor;
		gameDirLight.color = daytime_AmbientLightColor;
		gamePointLight.enabled = false;
		gamePointLight.intensity = 0f;
		isDaytime = true;
	}

	void InstantNighttime()
	{
		RenderSettings.ambientLight = nighttime_AmbientLightColor;
		RenderSettings.fogColor = nighttime_fogColor;
		Camera.main.backgroundColor = nighttime_BackgroundColor;
		gameDirLight.color = nighttime_AmbientLightColor;
		gamePointLight.enabled = true;
		gamePointLight.intensity = 3f;
		isDaytime = false;
	}

	/// <summary>
	/// Skips each fossil whose Fossil{i} key is saved and marks its chest found instead, waiting
	/// 0.1 s between entries. The index i runs over fossilPrefabs, fossilSpawnPoints and
	/// chestsFound together.
	/// </summary>
	IEnumerator SpawnFossils()
	{
		for (int i = 0; i < fossilPrefabs.Length; i++)
		{
			if (!PlayerPrefs.HasKey("Fossil" + i.ToString()))
			{
				Instantiate(fossilPrefabs[i], fossilSpawnPoints[i].position, Quaternion.identity);
			}
			else
			{
				chestsFound[i] = true;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// The saved key uses the fossil's own CollectableFossil.index, which must equal its position
	/// in fossilPrefabs for SpawnFossils to skip it next session. BonesFound counts every
	/// collection, and the stats panel shows that count out of 8.
	/// </summary>
	public void CollectFossil(GameObject fossilObj)
	{
		MakeAnnouncement("You found a chest!");
		var fossilIndex = fossilObj.GetComponent<CollectableFossil>().index;
		PlayerPrefs.SetInt("Fossil" + fossilIndex.ToString(), 1);
		
		AudioSource.PlayClipAtPoint(collectedFossilSound, Vector3.zero);
		Destroy(fossilObj);

		treasureChestSprites[fossilIndex].enabled = true;
		chestsFound[fossilIndex] = true;

		var curBonesFound = PlayerPrefs.GetInt("BonesFound");
		PlayerPrefs.SetInt("BonesFound", curBonesFound + 1);
	}

	/// <summary>
	/// Fills the three pools in order: enemies, humans, then fish. It creates one object at the
	/// origin under dinoPoolHolder per 0.01 s wait. The spawn point holders stay inactive until
	/// every pool is built, and spawningComplete is set last.
	/// </summary>
	IEnumerator SpawnEnemyPool()
	{
		#region enemy spawning
		for (int i = 0; i < enemyDinosaurList.Length; i++)
		{
			var numToSpawn = enemyDinosaurList[i].amountToPool;
			for (int j = 0; j < numToSpawn; j++)
			{
				var newEnemy = (GameObject) Instantiate(enemyDinosaurList[i].dinoPrefab, Vector3.zero, Quaternion.identity);
				newEnemy.transform.parent = dinoPoolHolder;
				enemyDinosaurList[i].pooledDinos.Add(newEnemy);
				enemyDinosaurList[i].amountInPool++;
				yield return new WaitForSeconds(0.01f);
			}
		}
		#endregion

		#region snacks 1
		for (int i = 0; i < snackHumanList.Length; i++)
		{
			var numToSpawn = snackHumanList[i].amountToPool;
			for (int j = 0; j < numToSpawn; j++)
			{
				var newEnemy = (GameObject)Instantiate(snackHumanList[i].dinoPrefab, Vector3.zero, Quaternion.identity);
				newEnemy.transform.parent = dinoPoolHolder;
				snackHumanList[i].pooledDinos.Add(newEnemy);
				snackHumanList[i].amountInPool++;
				yield return new WaitForSeconds(0.01f);
			}
		}
		#endregion

		#region snacks 2
		for (int i = 0; i < snackFishList.Length; i++)
		{
			var numToSpawn = snackFishList[i].amountToPool;
			for (int j = 0; j < numToSpawn; j++)
			{
				var newEnemy = (GameObject)Instantiate(snackFishList[i].dinoPrefab, Vector3.zero, Quaternion.identity);
				newEnemy.transform.parent = dinoPoolHolder;
				snackFishList[i].pooledDinos.Add(newEnemy);
				snackFishList[i].amountInPool++;
				yield return new WaitForSeconds(0.01f);
			}
		}
		#endregion

		fishSpawnPointHolder.SetActive(true);
		enemySpawnPointHolder.SetActive(true);
		humanSpawnPointHolder.SetActive(true);

		spawningComplete = true;
	}

	/// <summary>
	/// Draws random entries until one holds at least maxToSpawn pooled objects. If no entry
	/// meets that, it returns an empty list.
	/// </summary>
	public List<GameObject> GetDinosaurs()
	{
		var returnDinosaurs = new List<GameObject>();
		// This check keeps the draw loop below from running forever, because at least one entry
		// can supply its maximum.
		if (!enemyDinosaurList.Any(d => d.amountInPool >= d.maxToSpawn))
			return returnDinosaurs;

		int randomIndex = Random.Range(0, enemyDinosaurList.Length);
		// Draws again until an entry qualifies, e.g. an entry with maxToSpawn 3 and only 2 pooled
		// is passed over.
		while (enemyDinosaurList[randomIndex].maxToSpawn > enemyDinosaurList[randomIndex].amountInPool)
		{
			randomIndex = Random.Range(0, enemyDinosaurList.Length);
		}

		// Integer Random.Range excludes its upper bound, so the + 1 makes maxToSpawn reachable:
		// with min 1 and max 3 the count is 1, 2 or 3, never more than the pool holds.
		var numToSpawn = Random.Range(enemyDinosaurList[randomIndex].minToSpawn, enemyDinosaurList[randomIndex].maxToSpawn + 1);
		for (int i = 0; i < numToSpawn; i++)
		{
			var getDinosaur = enemyDinosaurList[randomIndex].pooledDinos[0];
			var getEnemyAggScript = getDinosaur.GetComponent<EnemyAggressiveScript>();
			// Enemies take the player's current level at the moment they are drawn.
			getEnemyAggScript.UpdateStatsForLevel(curLevel);

			// Objects leave the pool with solid colliders, and Snack-tagged ones also get
			// non-kinematic physics.
			getDinosaur.collider.isTrigger = false;
			if (getDinosaur.tag == "Snack")
			{
				getDinosaur.rigidbody.isKinematic = false;
			}
			// Always takes from the front while ReturnDinosaur appends to the back, so the pool
			// cycles through its objects.
			enemyDinosaurList[randomIndex].pooledDinos.RemoveAt(0);
			enemyDinosaurList[randomIndex].amountInPool--;
			
			// Unparented from the pool holder and recorded in allEnemiesList so that reactions and
			// resets can find it.
			getDinosaur.transform.parent = null;
			returnDinosaurs.Add(getDinosaur);
			allEnemiesList.Add(getDinosaur);
		}

		return returnDinosaurs;
	}

	public void ReturnDinosaurs(List<GameObject> dinoList)
	{
		foreach (GameObject dino in dinoList)
		{
			ReturnDinosaur(dino);
		}
	}

	/// <summary>
	/// Puts any pooled object back: its tweens are cancelled, its collider re-enabled, and it is
	/// disabled and parked at the origin under dinoPoolHolder. EnemyType picks the human, fish or
	/// enemy array, and enemyIndex picks the entry in it.
	/// </summary>
	public void ReturnDinosaur(GameObject go)
	{
		var enemyBehaviorController = go.GetComponent<EnemyBehaviorController>();
		var goIndex = enemyBehaviorController.enemyIndex;
		LeanTween.cancel(go);
		go.collider.enabled = true;

		go.SetActive(false);
		go.transform.parent = dinoPoolHolder;
		go.transform.position = Vector3.zero;
		
		if (enemyBehaviorController.myEnemyType == EnemyBehaviorController.EnemyType.person)
		{
			snackHumanList[goIndex].pooledDinos.Add(go);
			snackHumanList[goIndex].amountInPool++;
		}
		else if (enemyBehaviorController.myEnemyType == EnemyBehaviorController.EnemyType.fish)
		{
			snackFishList[goIndex].pooledDinos.Add(go);
			snackFishList[goIndex].amountInPool++;
		}
		else
		{
			enemyDinosaurList[goIndex].pooledDinos.Add(go);
			enemyDinosaurList[goIndex].amountInPool++;
		}
		allEnemiesList.Remove(go);
	}

	/// <summary>
	/// Called on respawn. Every object still out of the pool is sent back to idle, not returned to
	/// its pool.
	/// </summary>
	private void ResetDinosaurs()
	{
		for (int i = 0; i < allEnemiesList.Count; i++)
		{
			var enemyIdle = allEnemiesList[i].GetComponent<EnemyIdleBehavior>();
			allEnemiesList[i].GetComponent<EnemyAggressiveScript>().ReturnToIdle();
			enemyIdle.ResetState();
		}
	}

	/// <summary>
	/// Each snack starts at a random entry and probes upward past empty ones, and reaching the end
	/// stops the whole request. With three entries, a start at 1, and entries 1 and 2 empty, it
	/// returns what it has so far even if entry 0 still has stock.
	/// </summary>
	public List<GameObject> GetSnackHuman(int numToSpawn)
	{
		var returnSnacks = new List<GameObject>();
		for (int i = 0; i < numToSpawn; i++)
		{
			int randomIndex = Random.Range(0, snackHumanList.Length);
			while (snackHumanList[randomIndex].amountInPool <=  0)
			{
				randomIndex++;

				if (randomIndex >= snackHumanList.Length)
					return returnSnacks;
			}
			var getSnack = snackHumanList[randomIndex].pooledDinos[0];

			getSnack.collider.isTrigger = false;
			if (getSnack.tag == "Snack")
			{
				getSnack.rigidbody.isKinematic = false;
			}
			snackHumanList[randomIndex].pooledDinos.RemoveAt(0);
			snackHumanList[randomIndex].amountInPool--;
			getSnack.transform.parent = null;
			returnSnacks.Add(getSnack);
			allEnemiesList.Add(getSnack);
		}
		return returnSnacks;
	}

	/// <summary>
	/// Same steps as ReturnDinosaur, but always into snackHumanList, whatever the object's
	/// EnemyType.
	/// </summary>
	public void ReturnSnackHuman(List<GameObject> dinoList)
	{
		foreach (GameObject dino in dinoList)
		{
			var enemyBehaviorController = dino.GetComponent<EnemyBehaviorController>();
			var goIndex = enemyBehaviorController.enemyIndex;
			
			LeanTween.cancel(dino);
			dino.collider.enabled = true;
			
			dino.SetActive(false);
			dino.transform.parent = dinoPoolHolder;
			dino.transform.position = Vector3.zero;
			snackHumanList[goIndex].pooledDinos.Add(dino);
			snackHumanList[goIndex].amountInPool++;
			allEnemiesList.Remove(dino);
		}
	}

	/// <summary>
	/// Same probing as GetSnackHuman. Fish not tagged Snack are treated as fighters and get
	/// level-scaled stats instead of physics.
	/// </summary>
	public List<GameObject> GetSnackFish(int numToSpawn)
	{
		Debug.Log("Getting snack Fish");
		var returnSnacks = new List<GameObject>();
		for (int i = 0; i < numToSpawn; i++)
		{
			int randomIndex = Random.Range(0, snackFishList.Length);
			while (snackFishList[randomIndex].amountInPool <= 0)
			{
				randomIndex++;

				if (randomIndex >= snackFishList.Length)
					return returnSnacks;
			}
			var getSnack = snackFishList[randomIndex].pooledDinos[0];

			getSnack.collider.isTrigger = false;
			if (getSnack.tag == "Snack")
			{
				getSnack.rigidbody.isKinematic = false;
			}
			else
			{
				var getEnemyAggScript = getSnack.GetComponent<EnemyAggressiveScript>();
				getEnemyAggScript.UpdateStatsForLevel(curLevel);
			}

			snackFishList[randomIndex].pooledDinos.RemoveAt(0);
			snackFishList[randomIndex].amountInPool--;
			getSnack.transform.parent = null;
			returnSnacks.Add(getSnack);
			allEnemiesList.Add(getSnack);
		}
		Debug.Log(returnSnacks.Count);
		return returnSnacks;
	}

	/// <summary>
	/// Always returns into snackFishList at the object's enemyIndex.
	/// </summary>
	public void ReturnSnackFish(List<GameObject> dinoList)
	{
		foreach (GameObject dino in dinoList)
		{
			var enemyBehaviorController = dino.GetComponent<EnemyBehaviorController>();
			var goIndex = enemyBehaviorController.enemyIndex;

			LeanTween.cancel(dino);
			dino.collider.enabled = true;

			dino.SetActive(false);
			dino.transform.parent = dinoPoolHolder;
			dino.transform.position = Vector3.zero;
			snackFishList[goIndex].pooledDinos.Add(dino);
			snackFishList[goIndex].amountInPool++;
			allEnemiesList.Remove(dino);
		}
	}

	/// <summary>
	/// Set at the end of SpawnEnemyPool. Roars make enemies react only after that.
	/// </summary>
	private bool spawningComplete;

	/// <summary>
	/// A roar: nearby enemies react, the roar cooldown runs, and energy drains for 0.5 s.
	/// </summary>
	public void MakeAllEnemiesReact(float coolTime)
	{
		if (spawningComplete) StartCoroutine("ReactByDistance");

		roarCooldownSprite.Fire(coolTime);
		
		LoseEnergy();
		Invoke("StopLosingEnergy", 0.5f);
	}

	/// <summary>
	/// Has no yield, so the whole loop runs at once when it is called. Enemies closer than 20 units
	/// react.
	/// </summary>
	IEnumerator ReactByDistance()
	{
		foreach (GameObject enemy in allEnemiesList)
		{
			if (Vector3.Distance(curPlayer.transform.position, enemy.transform.position) < 20f)
			{
				enemy.GetComponent<EnemyBehaviorController>().React();
			}
		}
		return null;
	}

	/// <summary>
	/// Actions share one energy pattern: LoseEnergy cancels any pending stop or regain, then a stop
	/// is scheduled. The drain is 0.002 per fixed step, 0.1 per second at 0.02 s, so running costs
	/// about 0.2, a roar about 0.05 and an attack about 0.025.
	/// </summary>
	public void Run(float coolTime)
	{
		runCooldownSprite.Fire(coolTime);

		LoseEnergy();
		Invoke("StopLosingEnergy", 2f);
	}

	public void Attack(float coolTime)
	{
		attackCooldownSprite.Fire(coolTime);

		// Order matters: calling LoseEnergy after the Invoke would cancel the stop just scheduled
		// and leave energy draining.
		LoseEnergy();
		Invoke("StopLosingEnergy", 0.25f);
	}

	public void Attack2(float coolTime)
	{
		attack2CooldownSprite.Fire(coolTime);

		LoseEnergy();
		Invoke("StopLosingEnergy", 0.3f);
	}

	/// <summary>
	/// In water, thirst refills; out of it, thirst starts draining.
	/// </summary>
	public void PlayerInWater(bool isInWater)
	{
		if (isInWater)
		{
			GainThirst();
		}
		else
		{
			StartLosingThirst();
		}
	}

	/// <summary>
	/// Needs a bond. Only mates that are following join in, while pups join whatever they are
	/// doing.
	/// </summary>
	public void PrideAttack()
	{
		if (mateIsBonded)
		{
			foreach (GameObject mate in mateAnimals)
			{
				var mateScript = mate.GetComponent<MateBehaviorController>();
				if (mateScript.isFollowing)
				{
					mateScript.StartFighting();
				}
			}

			if (hasPup1)
			{
				var mateScript = pup1Animal.GetComponent<MateBehaviorController>();
				mateScript.StartFighting();
			}

			if (hasPup2)
			{
				var mateScript = pup2Animal.GetComponent<MateBehaviorController>();
				mateScript.StartFighting();
			}
		}
	}

	/// <summary>
	/// Undoes PrideAttack for the same set of animals.
	/// </summary>
	public void StopPrideAttack()
	{
		if (mateIsBonded)
		{
			foreach (GameObject mate in mateAnimals)
			{
				var mateScript = mate.GetComponent<MateBehaviorController>();
				if (mateScript.isFollowing)
				{
					mateScript.StopFighting();
				}
			}

			if (hasPup1)
			{
				var mateScript = pup1Animal.GetComponent<MateBehaviorController>();
				mateScript.StopFighting();
			}

			if (hasPup2)
			{
				var mateScript = pup2Animal.GetComponent<MateBehaviorController>();
				mateScript.StopFighting();
			}
		}
	}

	/// <summary>
	/// Refills thirst for 2 s, about 0.15 of the bar at the default step, while energy drains for
	/// 0.5 s.
	/// </summary>
	public void DrinkWater(float coolTime)
	{
		drinkCooldownSprite.Fire(coolTime);

		GainThirst();
		Invoke("StopGainingThirst", 2f);

		LoseEnergy();
		Invoke("StopLosingEnergy", 0.5f);
	}

	/// <summary>
	/// The player's own treat gives 1 s of hunger refill, about 0.075, and 150 experience.
	/// StopGainingHunger then makes hunger drain again after loseDelay.
	/// </summary>
	public void EatTreat()
	{
		GainHunger();
		GainExperience(150);
		Invoke("StopGainingHunger", 1f);
	}

	/// <summary>
	/// Returns the eaten body to its pool first. It then grants 2 s of hunger refill and 150
	/// experience, and adds one to the saved DinosEaten count.
	/// </summary>
	public void EatEnemy(GameObject enemyObject)
	{
		ReturnDinosaur(enemyObject);

		GainHunger();
		GainExperience(150);
		Invoke("StopGainingHunger", 2f);

		var dinosEaten = PlayerPrefs.GetInt("DinosEaten");
		PlayerPrefs.SetInt("DinosEaten", dinosEaten + 1);
	}

	/// <summary>
	/// Removes the enemy from allEnemiesList without returning it to a pool. Each kill also grants
	/// one treat of a random kind.
	/// </summary>
	public void KilledEnemy(int experienceToGain, GameObject enemyObject)
	{
		GainExperience(experienceToGain);
		allEnemiesList.Remove(enemyObject);
		
		var dinosDefeated = PlayerPrefs.GetInt("DinosDefeated");
		PlayerPrefs.SetInt("DinosDefeated", dinosDefeated + 1);

		// Integer Range excludes the maximum, giving 0, 1 or 2 for the three treat kinds.
		GainTreat(Random.Range(0, treatCounts.Length));
	}

	/// <summary>
	/// Each hit stops regeneration and restarts its 10 s delay, so health climbs back only after 10
	/// s without a hit.
	/// </summary>
	public void PlayerHit(int dmgAmount)
	{
		if (curHealth > 0)
		{
			DamagePlayer(dmgAmount);
			gainHealth = false;
			CancelInvoke("GainHealth");
			Invoke("GainHealth", 10f);
		}
	}

	/// <summary>
	/// curHealth can drop below zero on the killing blow, e.g. 30 hit for 50 gives −20, and the
	/// fraction follows it. After that, the curHealth &gt; 0 guard turns further damage, starvation
	/// included, into no change until health is restored.
	/// </summary>
	private void DamagePlayer(int dmgAmount)
	{
		if (curHealth > 0)
		{
			curHealth -= dmgAmount;
			FlashHurt();

			if (curHealth <= 0)
			{
				PlayerKilled();
			}

			healthAmount = (float)curHealth / maxHealth;
			healthSlider.sliderValue = healthAmount;
		}
	}

	/// <summary>
	/// The screen flashes at 4 s and the respawn runs at 4.5 s, while the flash is still showing.
	/// </summary>
	private void PlayerKilled()
	{
		curPlayer.PlayerKilled();

		Invoke("FlashScreen", 4f);
		Invoke("ResetGame", 4.5f);
	}

	/// <summary>
	/// Respawns at the den when it is known, otherwise at playerSpawnPoint, and restores the stats
	/// to their starting values. Bonded mates and pups move to within 4 units of the player, and
	/// enemies still out are sent back to idle.
	/// </summary>
	void ResetGame()
	{
		if (denIsDiscovered)
		{
			curPlayer.transform.position = denCenterTransform.position;
			curPlayer.transform.eulerAngles = new Vector3(0f, 90f, 0f);
		}
		else
		{
			curPlayer.transform.position = playerSpawnPoint.position;
		}

		curPlayer.ResetState();

		LoseTarget();
		curHealth = maxHealth;
		healthAmount = 1f;
		hungerAmount = 0.5f;
		thirstAmount = 0.5f;
		energyAmount = 1f;
		healthSlider.sliderValue = healthAmount;
		hungerSlider.sliderValue = hungerAmount;
		// Cancelled first so that an earlier pending call cannot start the drain sooner.
		CancelInvoke("StartLosingHunger");
		Invoke("StartLosingHunger", loseDelay);
		thirstSlider.sliderValue = thirstAmount;
		energySlider.sliderValue = energyAmount;

		UpdateStatsPanel();

		var playerTransform = curPlayer.transform;
		if (mateIsBonded)
		{
			foreach (GameObject mate in mateAnimals)
			{
				var mateScript = mate.GetComponent<MateBehaviorController>();
				if (mateScript.isBonded)
				{
					mate.transform.position = new Vector3(Random.Range(playerTransform.position.x - 4f, playerTransform.position.x + 4f), playerTransform.position.y, Random.Range(playerTransform.position.z - 4f, playerTransform.position.z + 4f));
					mateScript.SetBondedMode(true);
				}
			}
		}
		if (hasPup1)
		{
			pup1Animal.transform.position = new Vector3(Random.Range(playerTransform.position.x - 4f, playerTransform.position.x + 4f), playerTransform.position.y, Random.Range(playerTransform.position.z - 4f, playerTransform.position.z + 4f));
		}
		if (hasPup2)
		{
			pup2Animal.transform.position = new Vector3(Random.Range(playerTransform.position.x - 4f, playerTransform.position.x + 4f), playerTransform.position.y, Random.Range(playerTransform.position.z - 4f, playerTransform.position.z + 4f));
		}

		ResetDinosaurs();
	}

	/// <summary>
	/// Family members gain the same amount only while a mate is bonded, and pups only inside that
	/// branch. Each call levels up at most once: at level 1 with 900 experience, a gain of 2000
	/// gives 2900, then level 2 with 1900 against the new threshold of 1500, so the bar reads
	/// over-full until the next gain.
	/// </summary>
	public void GainExperience(int expGain)
	{
		curExperience += expGain;
		if (mateIsBonded)
		{
			mateCurExperience += expGain;
			if (mateCurExperience >= mateExperienceToNextLevel)
			{
				if (mateCurrentLevel < 50)
				{
					MateGainLevel();
				}
				else
				{
					// At the level 50 cap, experience is held at the threshold so the bar stays
					// full.
					mateCurExperience = mateExperienceToNextLevel;
				}
			}
			PlayerPrefs.SetInt("mateCurExperience", mateCurExperience);

			if (hasPup1)
			{
				pup1CurExperience += expGain;
				if (pup1CurExperience >= pup1ExperienceToNextLevel)
				{
					if (pup1CurrentLevel < 50)
					{
						Pup1GainLevel();
					}
					else
					{
						pup1CurExperience = pup1ExperienceToNextLevel;
					}
				}
				PlayerPrefs.SetInt("pup1CurExperience", pup1CurExperience);
			}

			if (hasPup2)
			{
				pup2CurExperience += expGain;
				if (pup2CurExperience >= pup2ExperienceToNextLevel)
				{
					if (pup2CurrentLevel < 50)
					{
						Pup2GainLevel();
					}
					else
					{
						pup2CurExperience = pup2ExperienceToNextLevel;
					}
				}
				PlayerPrefs.SetInt("pup2CurExperience", pup2CurExperience);
			}
		}

		ShowExperienceGain(expGain.ToString());

		if (curExperience >= experienceToNextLevel)
		{
			if (curLevel < 50)
			{
				GainLevel();
			}
			else
			{
				curExperience = experienceToNextLevel;
			}
		}

		PlayerPrefs.SetInt("curExperience", curExperience);
		UpdateExperienceDisplay();
	}

	/// <summary>
	/// The surplus experience carries over. New values come from the level formulas: reaching level
	/// 2 needs 1500 experience for the next level and gives 120 max health. Health and every stat
	/// bar are refilled.
	/// </summary>
	private void GainLevel()
	{
		curLevel++;
		curExperience -= experienceToNextLevel;

		AudioSource.PlayClipAtPoint(levelUPSound, Vector3.zero);

		experienceToNextLevel = Mathf.CeilToInt(1000f * (1f + (curLevel - 1) / 2f));
		maxHealth = Mathf.CeilToInt(100f * (1f + (curLevel - 1) / 5f));

		curHealth = maxHealth;

		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);
		curPlayer.LeveledUp();

		this.MaxOutStats();

		UpdateExperienceDisplay();

		PlayerPrefs.SetInt("curLevel", curLevel);
		MakeAnnouncement("LEVEL UP!");
	}

	//Family level up stuff
	private void MateGainLevel()
	{
		// Same carry-over and threshold rule as GainLevel. Only mateAnimals[0] receives the new
		// stats.
		mateCurrentLevel++;
		mateCurExperience -= mateExperienceToNextLevel;

		mateExperienceToNextLevel = Mathf.CeilToInt(1000f * (1f + (mateCurrentLevel - 1) / 2f));

		mateAnimals[0].GetComponent<MateAggressiveScript>().UpdateStatsForLevel(mateCurrentLevel);
		PlayerPrefs.SetInt("mateCurrentLevel", mateCurrentLevel);
	}

	private void Pup1GainLevel()
	{
		pup1CurrentLevel++;
		pup1CurExperience -= pup1ExperienceToNextLevel;

		pup1ExperienceToNextLevel = Mathf.CeilToInt(1000f * (1f + (pup1CurrentLevel - 1) / 2f));
		
		pup1Animal.GetComponent<MateAggressiveScript>().UpdateStatsForLevel(pup1CurrentLevel);
		PlayerPrefs.SetInt("pup1CurrentLevel", pup1CurrentLevel);
	}

	private void Pup2GainLevel()
	{
		pup2CurrentLevel++;
		pup2CurExperience -= pup2ExperienceToNextLevel;

		pup2ExperienceToNextLevel = Mathf.CeilToInt(1000f * (1f + (pup2CurrentLevel - 1) / 2f));

		pup2Animal.GetComponent<MateAggressiveScript>().UpdateStatsForLevel(pup2CurrentLevel);
		PlayerPrefs.SetInt("pup2CurrentLevel", pup2CurrentLevel);
	}

	private void PlayerOutOfEnergy()
	{
		curPlayer.OutOfEnergy();
	}

	/// <summary>
	/// Only values above 0.01 count, so the last sliver of the bar reads as empty.
	/// </summary>
	public bool HasEnergy()
	{
		if (energyAmount > 0.01f)
			return true;
		else
			return false;
	}

	public void LoseTarget()
	{
		NGUITools.SetActive(targetPanel, false);
		curTarget = null;
		StopPrideAttack();
	}

	/// <summary>
	/// The portrait sprite name is the lowercased target name plus "Target", so "Raptor" looks for
	/// "raptorTarget". The panel hides 10 s after the latest update, and the pride joins the
	/// attack.
	/// </summary>
	public void UpdateTargetEnemy(GameObject newTarget, string targetName, float targetHealth)
	{
		targetPicSprite.spriteName = targetName.ToLower() + "Target";

		NGUITools.SetActive(targetPanel, true);

		CancelInvoke("HideTargetPanel");
		Invoke("HideTargetPanel", 10f);

		targetNameLabel.text = targetName;
		targetHealthSlider.sliderValue = targetHealth;

		curTarget = newTarget.transform;

		PrideAttack();
	}

	private void HideTargetPanel()
	{
		NGUITools.SetActive(targetPanel, false);
	}

	/// <summary>
	/// The bar fill is experience over threshold, e.g. 750 of 1500 gives 0.5. Both numbers are
	/// shown with thousands separators.
	/// </summary>
	private void UpdateExperienceDisplay()
	{
		experienceSlider.sliderValue = (float)curExperience / experienceToNextLevel;
		experienceLabel.text = GetCommaString(curExperience) + "/" + GetCommaString(experienceToNextLevel);
	}

	/// <summary>
	/// Percentages truncate: a hunger of 0.499 shows 49%. Family sliders show experience toward the
	/// next level.
	/// </summary>
	private void UpdateStatsPanel()
	{
		stats_levelLabel.text = curLevel.ToString();
		stats_healthLabel.text = GetCommaString(curHealth) + "/" + GetCommaString(maxHealth);
		stats_hungerLabel.text = ((int)(hungerAmount * 100f)).ToString() + "%";
		stats_thirstLabel.text = ((int)(thirstAmount * 100f)).ToString() + "%";
		stats_energyLabel.text = ((int)(energyAmount * 100f)).ToString() + "%";
		stats_experienceLabel.text = GetCommaString(curExperience) + "/" + GetCommaString(experienceToNextLevel);
		stats_attackLabel.text = curPlayer.attackDamage.ToString();

		if (mateIsBonded)
		{
			mateHappinessSlider.sliderValue = (float)mateCurExperience / mateExperienceToNextLevel;
			mate_levelLabel.text = mateCurrentLevel.ToString();
			mate_attackLabel.text = mateAnimals[0].GetComponent<MateAggressiveScript>().GetAttackPower().ToString();
		}
		if (hasPup1)
		{
			pup1HappinessSlider.sliderValue = (float)pup1CurExperience / pup1ExperienceToNextLevel;
			pup1_levelLabel.text = pup1CurrentLevel.ToString();
			pup1_attackLabel.text = pup1Animal.GetComponent<MateAggressiveScript>().GetAttackPower().ToString();
		}
		if (hasPup2)
		{
			pup2HappinessSlider.sliderValue = (float)pup2CurExperience / pup2ExperienceToNextLevel;
			pup2_levelLabel.text = pup2CurrentLevel.ToString();
			pup2_attackLabel.text = pup2Animal.GetComponent<MateAggressiveScript>().GetAttackPower().ToString();
		}
	}

	/// <summary>
	/// Runs once per physics step, so every rate here is per step.
	/// </summary>
	void FixedUpdate()
	{
		if (loseHealth)
		{
			if (healthAmount > 0f)
				healthAmount -= loseSpeed;
			
			healthSlider.sliderValue = healthAmount;
		}
		else if (gainHealth)
		{
			if (healthAmount < 1f)
			{
				healthAmount += gainSpeed;
				// curHealth is rebuilt from the fraction, rounded up: 0.5 of 140 gives 70.
				curHealth = Mathf.CeilToInt(maxHealth * healthAmount);
			}
			else
			{
				healthAmount = 1f;
				curHealth = maxHealth;
				gainHealth = false;
			}

			healthSlider.sliderValue = healthAmount;
		}

		// An empty hunger bar costs 1 health every step, 50 per second at the default 0.02 s step.
		if (loseHunger)
		{
			if (hungerAmount > 0f)
				hungerAmount -= loseSpeed;
			else
				DamagePlayer(1);
			
			hungerSlider.sliderValue = hungerAmount;
		}
		else if (gainHunger)
		{
			if (hungerAmount < 1f)
				hungerAmount += gainSpeed;
			else
				gainHunger = false;
			
			hungerSlider.sliderValue = hungerAmount;
		}

		// Thirst drains at gainSpeed, so a full bar empties in about 13 s at the default step.
		// Once it is empty, each step deals 1 damage and pushes health regeneration back another
		// 10 s, so regeneration cannot start while thirst is empty.
		if (loseThirst)
		{
			if (thirstAmount > 0f)
				thirstAmount -= gainSpeed;
			else
			{
				DamagePlayer(1);
				CancelInvoke("GainHealth");
				Invoke("GainHealth", 10f);
			}

			thirstSlider.sliderValue = thirstAmount;
		}
		else if (gainThirst)
		{
			if (thirstAmount < 1f)
				thirstAmount += gainSpeed;
			else
				gainThirst = false;
			
			thirstSlider.sliderValue = thirstAmount;
		}

		// Energy drains at 50 × loseSpeed = 0.002 per step. At zero the drain ends and the player
		// is told it is out of energy, and regain then depends on a pending StopLosingEnergy.
		if (loseEnergy)
		{
			if (energyAmount > 0f)
				energyAmount -= loseSpeed * 50;
			else
			{
				loseEnergy = false;
				PlayerOutOfEnergy();
			}
			
			energySlider.sliderValue = energyAmount;
		}
		else if (gainEnergy)
		{
			// Regain is 0.003 per step, about 6.7 s from empty to full.
			if (energyAmount < 1f)
				energyAmount += gainSpeed * 2;
			else
				gainEnergy = false;
			
			energySlider.sliderValue = energyAmount;
		}
	}

	/// <summary>
	/// Called on level-up. It sets all four fractions to 1 and writes energyAmount, which is then
	/// also 1, to every slider.
	/// </summary>
	private void MaxOutStats()
	{
		healthAmount = 1f;
		energyAmount = 1f;
		hungerAmount = 1f;
		thirstAmount = 1f;
		healthSlider.sliderValue = energyAmount;
		energySlider.sliderValue = energyAmount;
		hungerSlider.sliderValue = energyAmount;
		thirstSlider.sliderValue = energyAmount;
		
	}

	
	/// <summary>
	/// The Gain and Lose helpers only change flags and cancel pending Invoke calls, and FixedUpdate
	/// does the actual change. Each gain cancels the matching delayed drain so the drain cannot
	/// switch on partway through a refill.
	/// </summary>
	private void GainHunger()
	{
		CancelInvoke("StartLosingHunger");
		gainHunger = true;
		loseHunger = false;
	}

	private void GainThirst()
	{
		CancelInvoke("StartLosingThirst");
		gainThirst = true;
		loseThirst = false;
	}

	private void GainHealth()
	{
		CancelInvoke("StartLosingHealth");
		gainHealth = true;
		loseHealth = false;
	}

	/// <summary>
	/// Clears a pending StopLosingEnergy and StartGainingEnergy, so back-to-back actions extend the
	/// drain and no regain starts in between.
	/// </summary>
	private void LoseEnergy()
	{
		CancelInvoke("StopLosingEnergy");
		CancelInvoke("StartGainingEnergy");
		gainEnergy = false;
		loseEnergy = true;
	}

	/// <summary>
	/// The drain restarts loseDelay later. The pending call is cancelled first so that only one
	/// stays queued.
	/// </summary>
	private void StopGainingHealth()
	{
		gainHealth = false;
		CancelInvoke("StartLosingHealth");
		Invoke("StartLosingHealth", loseDelay);
	}
	
	/// <summary>
	/// Regain starts loseDelay / 3, about 3.3 s, after the drain stops.
	/// </summary>
	private void StopLosingEnergy()
	{
		loseEnergy = false;
		Invoke("StartGainingEnergy", loseDelay / 3f);
	}

	/// <summary>
	/// Not cancelled first, so two overlapping meals queue two StartLosingHunger calls. Both only
	/// set the same flag.
	/// </summary>
	private void StopGainingHunger()
	{
		gainHunger = false;
		Invoke("StartLosingHunger", loseDelay);
	}

	private void StopGainingThirst()
	{
		gainThirst = false;
	}

	private void StartLosingHealth()
	{
		loseHealth = true;
	}

	private void StartLosingHunger()
	{
		loseHunger = true;
	}

	/// <summary>
	/// Also clears gainThirst, so leaving the water ends a refill at once.
	/// </summary>
	private void StartLosingThirst()
	{
		gainThirst = false;
		loseThirst = true;
	}

	private void StartGainingEnergy()
	{
		gainEnergy = true;
	}

	#region family stuff
	/// <summary>
	/// The family happiness helpers follow the same pattern: a gain cancels the queued drain, and
	/// stopping a gain queues the drain again after loseDelay. They only set flags.
	/// </summary>
	private void MateGainHappiness()
	{
		CancelInvoke("MateStartLosingHappiness");
		mateLoseHappiness = false;
		mateGainHappiness = true;
	}

	private void MateStartLosingHappiness()
	{
		mateLoseHappiness = true;
	}

	private void MateStopGainingHappiness()
	{
		mateGainHappiness = false;
		CancelInvoke("MateStartLosingHappiness");
		Invoke("MateStartLosingHappiness", loseDelay);
	}

	private void Pup1GainHappiness()
	{
		CancelInvoke("Pup1StartLosingHappiness");
		pup1LoseHappiness = false;
		pup1GainHappiness = true;
	}

	private void Pup1StartLosingHappiness()
	{
		pup1LoseHappiness = true;
	}

	private void Pup1StopGainingHappiness()
	{
		pup1GainHappiness = false;
		CancelInvoke("Pup1StartLosingHappiness");
		Invoke("Pup1StartLosingHappiness", loseDelay);
	}

	private void Pup2GainHappiness()
	{
		CancelInvoke("Pup2StartLosingHappiness");
		pup2LoseHappiness = false;
		pup2GainHappiness = true;
	}
	
	private void Pup2StartLosingHappiness()
	{
		pup2LoseHappiness = true;
	}
	
	private void Pup2StopGainingHappiness()
	{
		pup2GainHappiness = false;
		CancelInvoke("Pup2StartLosingHappiness");
		Invoke("Pup2StartLosingHappiness", loseDelay);
	}
	#endregion

	/// <summary>
	/// Lowers the volume by 0.01 each time it resumes. A wait shorter than a frame still resumes on
	/// a later frame, so a full fade takes about 100 frames. At the end it stops rainAudio,
	/// whichever source was faded.
	/// </summary>
	IEnumerator SoftStopAudio(AudioSource audioToFade)
	{
		while (audioToFade.volume > 0.01f)
		{
			audioToFade.volume -= 0.01f;
			yield return new WaitForSeconds(0.001f);
		}

		rainAudio.Stop();
	}

	/// <summary>
	/// Raises the volume the same way until it reaches 1. A source already at 1 returns at once.
	/// </summary>
	IEnumerator SoftStartAudio(AudioSource audioToFade)
	{
		while (audioToFade.volume < 1f)
		{
			audioToFade.volume += 0.01f;
			yield return new WaitForSeconds(0.001f);
		}
	}

	/// <summary>
	/// Splits the digits into groups of three from the right, based on string length: 1234567 has 7
	/// characters and becomes "1" + "," + "234" + "," + "567". Strings shorter than 4 characters
	/// pass through unchanged. A minus sign counts as a character, so -1234 (5 characters) becomes
	/// "-1,234".
	/// </summary>
	string GetCommaString(int intAmount)
	{
		string tempString = intAmount.ToString();
		string fixedString = string.Empty;
		
		if (tempString.Length < 4)
		{
			fixedString = tempString;
		}
		else if (tempString.Length < 7)
		{
			fixedString = tempString.Substring(0, tempString.Length - 3) + "," + tempString.Substring(tempString.Length - 3, 3);
		}
		else if (tempString.Length < 10)
		{
			fixedString = tempString.Substring(0, tempString.Length - 6) + "," + tempString.Substring(tempString.Length - 6, 3) + "," + tempString.Substring(tempString.Length - 3, 3);
		}
		else if (tempString.Length < 13)
		{
			fixedString = tempString.Substring(0, tempString.Length - 9) + "," + tempString.Substring(tempString.Length - 9, 3) + "," + tempString.Substring(tempString.Length - 6, 3) + "," + tempString.Substring(tempString.Length - 3, 3);
		}
		else if (tempString.Length < 16)
		{
			fixedString = tempString.Substring(0, tempString.Length - 12) + "," + tempString.Substring(tempString.Length - 12, 3) + "," + tempString.Substring(tempString.Length - 9, 3) + "," + tempString.Substring(tempString.Length - 6, 3) + "," + tempString.Substring(tempString.Length - 3, 3);
		}
		
		return fixedString;
	}

	/// <summary>
	/// Formats seconds as mm:ss:hh with hundredths in the last field, each padded to two digits:
	/// 125.5 gives 2 minutes, 5 seconds and 50 hundredths, "02:05:50".
	/// </summary>
	string GetTimeString(float tempTime)
	{
		double floatTime = Mathf.FloorToInt(tempTime);
		double tempDeci = tempTime - floatTime;
		int intSecond = (int)floatTime;
		
		int minutes = intSecond / 60;
		int sec = intSecond % 60;
		int milliSec = (int)(tempDeci * 100);
		
		string minString = string.Empty;
		if (minutes < 10)
			minString = "0" + minutes.ToString();
		else
			minString = minutes.ToString();
		
		string secString = string.Empty;
		if (sec < 10)
			secString = "0" + sec.ToString();
		else
			secString = sec.ToString();

		string milliString = string.Empty;
		if (milliSec < 10)
			milliString = "0" + milliSec.ToString();
		else
			milliString = milliSec.ToString();
		
		string returnString = minString + ":" + secString + ":" + milliString;
		
		return returnString;
	}

	/// <summary>
	/// Each tween is played and then reset, so the fade and slide start from the beginning even if
	/// the previous announcement is still showing.
	/// </summary>
	private void MakeAnnouncement(string announceText)
	{
		announcementLabel.text = announceText;
		
		announcementLabelAlphaTween.Play(true);
		announcementLabelAlphaTween.Reset();
		announcementLabelPositionTween.Play(true);
		announcementLabelPositionTween.Reset();
	}

	private void ShowExperienceGain(string announceText)
	{
		experienceGainLabel.text = "+" + announceText + " EXP";
		
		experienceGainLabelAlphaTween.Play(true);
		experienceGainLabelAlphaTween.Reset();
		experienceGainLabelPositionTween.Play(true);
		experienceGainLabelPositionTween.Reset();
	}

	/// <summary>
	/// The white flash stays up for 1.5 s before UnflashScreen plays it back.
	/// </summary>
	void FlashScreen()
	{
		flashSpriteTween.Play(true);
		Invoke("UnflashScreen", 1.5f);
	}

	void UnflashScreen()
	{
		flashSpriteTween.Play(false);
	}

	/// <summary>
	/// The damage tint shows for 0.2 s on each hit.
	/// </summary>
	void FlashHurt()
	{
		damageSpriteTween.Play(true);
		damageSpriteTween.Reset();
		Invoke("UnflashHurt", 0.2f);
	}

	void UnflashHurt()
	{
		damageSpriteTween.Play(false);
	}

	public void ShowDrinkButton(bool doShow)
	{
		NGUITools.SetActive(drinkButton, doShow);
	}

	/// <summary>
	/// Index of the nearby mate, set by FoundMate and read by MakeBond.
	/// </summary>
	private int currentBondIndex;
	// The mate bonded last, which EnteredDen switches to bonded mode.
	private int followingMateIndex;
	/// <summary>
	/// Only an unbonded mate brings up the bond button, and its index is kept for MakeBond.
	/// </summary>
	public void FoundMate(GameObject foundMate)
	{
		var mateBehavior = foundMate.GetComponent<MateBehaviorController>();
		if (!mateBehavior.isBonded)
		{
			currentBondIndex = mateBehavior.mateIndex;
			NGUITools.SetActive(bondButton, true);
		}
	}

	public void LeftMate()
	{
		// Resetting to 0 means a later MakeBond without a new FoundMate acts on mate 0.
		currentBondIndex = 0;
		NGUITools.SetActive(bondButton, false);
	}

	#region Family stuff
	/// <summary>
	/// Saves the bond as HasMate, Mate{index} and a mate level of 1, then marks the mate as
	/// following. EnteredDen later puts it into bonded mode through followingMateIndex.
	/// </summary>
	private void MakeBond()
	{
		NGUITools.SetActive(bondButton, false);
		var mateScript = mateAnimals[currentBondIndex].GetComponent<MateBehaviorController>();
		mateScript.FollowPlayer();
		PlayerPrefs.SetInt("HasMate", 1);
		PlayerPrefs.SetInt("mateCurrentLevel", 1);
		PlayerPrefs.SetInt("Mate" + currentBondIndex.ToString(), 1);

		mateIsFollowing = true;
		followingMateIndex = currentBondIndex;
		mateCurrentLevel = 1;

		mateIsBonded = true;
		mateScript.isBonded = true;
		mateScript.isFollowing = true;
		mateScript.GetLoved();
		
		MakeAnnouncement("You have been bonded!");
	}

	/// <summary>
	/// Guarded by hasPup1, so it runs once per save. The pup appears at mateAnimals[0] and gets the
	/// den center through SetBornVariables. Its existence and level are saved.
	/// </summary>
	private void BreedPup1()
	{
		if (!hasPup1)
		{
			PlayerPrefs.SetInt("HasPup1", 1);
			PlayerPrefs.SetInt("pup1CurrentLevel", 1);
			pup1Animal = (GameObject)Instantiate(pup1Prefab, mateAnimals[0].transform.position, Quaternion.identity);
			pup1Animal.GetComponent<MateFollowBehavior>().SetBornVariables(denCenterTransform.position);

			Instantiate(breedParticles, mateAnimals[0].transform.position, Quaternion.identity);
			AudioSource.PlayClipAtPoint(breedSound, Vector3.zero);
			
			hasPup1 = true;
			pup1CurrentLevel = 1;
			Invoke("Pup1StartLosingHappiness", loseDelay);

			NGUITools.SetActive(pup1AvailablePanel, false);
			
			MakeAnnouncement("You had a shark pup!");
		}
	}

	/// <summary>
	/// Same steps as BreedPup1, for the second pup slot.
	/// </summary>
	private void BreedPup2()
	{
		if (!hasPup2)
		{
			PlayerPrefs.SetInt("HasPup2", 1);
			PlayerPrefs.SetInt("pup2CurrentLevel", 1);
			pup2Animal = (GameObject)Instantiate(pup2Prefab, mateAnimals[0].transform.position, Quaternion.identity);
			pup2Animal.GetComponent<MateFollowBehavior>().SetBornVariables(denCenterTransform.position);

			Instantiate(breedParticles, mateAnimals[0].transform.position, Quaternion.identity);
			AudioSource.PlayClipAtPoint(breedSound, Vector3.zero);
			
			hasPup2 = true;
			pup2CurrentLevel = 1;
			Invoke("Pup2StartLosingHappiness", loseDelay);

			NGUITools.SetActive(pup2AvailablePanel, false);
			
			MakeAnnouncement("You had a shark pup!");
		}
	}

	/// <summary>
	/// Mate commands reach only bonded mates.
	/// </summary>
	private void SetMateIdle()
	{
		foreach (GameObject mate in mateAnimals)
		{
			var mateScript = mate.GetComponent<MateBehaviorController>();
			if (mateScript.isBonded)
			{
				mateScript.Idle();
			}
		}
	}

	private void SetMateFollow()
	{
		foreach (GameObject mate in mateAnimals)
		{
			var mateScript = mate.GetComponent<MateBehaviorController>();
			if (mateScript.isBonded)
			{
				mateScript.FollowPlayer();
			}
		}
	}

	private void SetMateSit()
	{
		foreach (GameObject mate in mateAnimals)
		{
			var mateScript = mate.GetComponent<MateBehaviorController>();
			if (mateScript.isBonded)
			{
				mateScript.Sit();
			}
		}
	}
	#endregion
		
	#region Pup1 stuff
	/// <summary>
	/// Pup commands use pup1Animal directly, which is set only once the pup exists.
	/// </summary>
	private void SetPup1Idle()
	{
		var mateScript = pup1Animal.GetComponent<MateBehaviorController>();	
		mateScript.Idle();
	}
	
	private void SetPup1Follow()
	{
		var mateScript = pup1Animal.GetComponent<MateBehaviorController>();	
		mateScript.FollowPlayer();
	}
	
	private void SetPup1Sit()
	{
		var mateScript = pup1Animal.GetComponent<MateBehaviorController>();	
		mateScript.Sit();
	}
	#endregion

	#region Pup2 stuff
	private void SetPup2Idle()
	{
		var mateScript = pup2Animal.GetComponent<MateBehaviorController>();	
		mateScript.Idle();
	}
	
	private void SetPup2Follow()
	{
		var mateScript = pup2Animal.GetComponent<MateBehaviorController>();	
		mateScript.FollowPlayer();
	}
	
	private void SetPup2Sit()
	{
		var mateScript = pup2Animal.GetComponent<MateBehaviorController>();	
		mateScript.Sit();
	}
	#endregion

	#region Treat stuff
	/// <summary>
	/// The three feed buttons map to treat slots 0, 1 and 2.
	/// </summary>
	private void FeedTreat1()
	{
		SpawnTreat(0);
	}
	
	private void FeedTreat2()
	{
		SpawnTreat(1);
	}
	
	private void FeedTreat3()
	{
		SpawnTreat(2);
	}

	/// <summary>
	/// Adds one treat, refreshes its label and saves the count.
	/// </summary>
	private void GainTreat(int treatIndex)
	{
		treatCounts[treatIndex]++;
		treatCountLabels[treatIndex].text = treatCounts[treatIndex].ToString() + "x";
		PlayerPrefs.SetInt("TreatCount" + treatIndex.ToString(), treatCounts[treatIndex]);
	}

	/// <summary>
	/// Does nothing at zero. Otherwise it uses one treat, places it 6 units ahead of the player and
	/// sends bonded mates to eat it. Pups join only with a bond, and the second pup only when the
	/// first exists.
	/// </summary>
	private void SpawnTreat(int treatIndex)
	{
		if (treatCounts[treatIndex] > 0)
		{
			treatCounts[treatIndex]--;
			treatCountLabels[treatIndex].text = treatCounts[treatIndex].ToString() + "x";
			PlayerPrefs.SetInt("TreatCount" + treatIndex.ToString(), treatCounts[treatIndex]);

			var spawnTreatLocation = curPlayer.transform.position + curPlayer.transform.forward * 6f;
			var newTreat = (GameObject)Instantiate(treatPrefabs[treatIndex], spawnTreatLocation, Quaternion.identity);

			AudioSource.PlayClipAtPoint(treatSpawnSound, Vector3.zero);
			
			if (mateIsBonded)
			{
				foreach (GameObject mate in mateAnimals)
				{
					var mateScript = mate.GetComponent<MateBehaviorController>();
					if (mateScript.isBonded)
					{
						mateScript.EatTreat(newTreat);
					}
				}

				if (hasPup1)
				{
					pup1Animal.GetComponent<MateBehaviorController>().EatTreat(newTreat);
					if (hasPup2)
					{
						pup2Animal.GetComponent<MateBehaviorController>().EatTreat(newTreat);
					}
				}
			}
			// Runs even without a bond, because FamilyGainHappiness checks mateIsBonded itself.
			FamilyGainHappiness(2f);
		}
	}
	#endregion

	#region Family Ability stuff
	/// <summary>
	/// The half-second cooldown and the short energy drain apply only with a bond. Without one, the
	/// player still roars and canPackHowl stays true.
	/// </summary>
	private void PackHowl()
	{
		if (canPackHowl)
		{
			if (mateIsBonded)
			{
				canPackHowl = false;
				Invoke("CanPackHowlAgain", 0.5f);

				familyHowlCooldownSprite.Fire(0.5f);
				LoseEnergy();
				Invoke("StopLosingEnergy", 0.25f);

				foreach (GameObject mate in mateAnimals)
				{
					var mateScript = mate.GetComponent<MateBehaviorController>();
					if (mateScript.isBonded) mateScript.Howl();
				}
				if (hasPup1)
				{
					pup1Animal.GetComponent<MateBehaviorController>().Howl();
					if (hasPup2)
					{
						pup2Animal.GetComponent<MateBehaviorController>().Howl();
					}
				}

				FamilyGainHappiness(2f);
			}
			//still roar if they don't have a mate
			curPlayer.PlayRoarAnimation();
		}
	}
	private bool canPackHowl = true;

	void CanPackHowlAgain()
	{
		canPackHowl = true;
	}

	/// <summary>
	/// Needs a bond and an expired half-second cooldown. Every bonded mate and present pup is shown
	/// affection and gains happiness.
	/// </summary>
	private void PackLove()
	{
		if (canPackLove && mateIsBonded)
		{
			canPackLove = false;
			Invoke("CanPackLoveAgain", 0.5f);

			familyTreatCooldownSprite.Fire(0.5f);
			LoseEnergy();
			Invoke("StopLosingEnergy", 0.25f);

			foreach (GameObject mate in mateAnimals)
			{
				var mateScript = mate.GetComponent<MateBehaviorController>();
				if (mateScript.isBonded) mateScript.GetLoved();
			}
			if (hasPup1)
			{
				pup1Animal.GetComponent<MateBehaviorController>().GetLoved();
				if (hasPup2)
				{
					pup2Animal.GetComponent<MateBehaviorController>().GetLoved();
				}
			}

			FamilyGainHappiness(2f);
		}
	}
	private bool canPackLove = true;

	void CanPackLoveAgain()
	{
		canPackLove = true;
	}

	/// <summary>
	/// Timeline from the call: the GUI hides at once, the screen flashes at 1 s, the time of day
	/// flips and the GUI returns at 1.75 s, everyone wakes at 4 s, and sleep is allowed again at 5
	/// s.
	/// </summary>
	private void PackSleep()
	{
		if (canPackSleep)
		{
			NGUITools.SetActive(allGUIObjects, false);

			Invoke("FlashScreen", 1f);
			Invoke("ChangeTimeOfDay", 1.75f);
			Invoke("PackWakeUp", 4f);
			curPlayer.Sleep(); 
			
			canPackSleep = false;
			familySleepCooldownSprite.Fire(1.5f);
			Invoke("CanPackSleepAgain", 5f);

			if (mateIsBonded)
			{
				foreach (GameObject mate in mateAnimals)
				{
					var mateScript = mate.GetComponent<MateBehaviorController>();
					if (mateScript.isBonded)  mateScript.GoToSleep();
				}
				if (hasPup1)
				{
					pup1Animal.GetComponent<MateBehaviorController>().GoToSleep();
					if (hasPup2)
					{
						pup2Animal.GetComponent<MateBehaviorController>().GoToSleep();
					}
				}
			}
		}
	}
	private bool canPackSleep = true;

	void CanPackSleepAgain()
	{
		canPackSleep = true;
	}

	void PackWakeUp()
	{
		curPlayer.WakeUp();
		if (mateIsBonded)
		{
			foreach (GameObject mate in mateAnimals)
			{
				var mateScript = mate.GetComponent<MateBehaviorController>();
				if (mateScript.isBonded)  mateScript.WakeUp();
			}
			if (hasPup1)
			{
				pup1Animal.GetComponent<MateBehaviorController>().WakeUp();
				if (hasPup2)
				{
					pup2Animal.GetComponent<MateBehaviorController>().WakeUp();
				}
			}
		}
	}

	/// <summary>
	/// Stops any running transition first so it cannot keep blending after the instant switch. It
	/// then restarts the 300 s timer so the next automatic change is a full period away.
	/// </summary>
	void ChangeTimeOfDay()
	{
		NGUITools.SetActive(allGUIObjects, true);

		StopCoroutine("SetNighttime");
		StopCoroutine("SetDaytime");
		CancelInvoke("ToggleTimeOfDay");
		InvokeRepeating("ToggleTimeOfDay", 300f, 300f);
		if (isDaytime)
		{
			InstantNighttime();
		}
		else
		{
			InstantDaytime();
		}
	}

	/// <summary>
	/// Starts happiness gains for the bonded family and schedules each stop 2 s later. Any earlier
	/// stop is cancelled first, so repeated uses extend the window. Pup2 is reached only when pup1
	/// exists.
	/// </summary>
	private void FamilyGainHappiness(float gainDuration)
	{
		if (mateIsBonded)
		{
			MateGainHappiness();
			CancelInvoke("MateStopGainingHappiness");
			Invoke("MateStopGainingHappiness", 2f);

			if (hasPup1)
			{
				Pup1GainHappiness();
				CancelInvoke("Pup1StopGainingHappiness");
				Invoke("Pup1StopGainingHappiness", 2f);
				
				if (hasPup2)
				{
					Pup2GainHappiness();
					CancelInvoke("Pup2StopGainingHappiness");
					Invoke("Pup2StopGainingHappiness", 2f);
				}
			}
		}
	}
	#endregion

	#region Den Interaction
	private void ShowFossilPanel()
	{
		DeactivateAllPanels();
		NGUITools.SetActive(denPanel, true);

		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}

	/// <summary>
	/// The first entry saves DenFound and switches the map icon. A mate bonded this session is put
	/// into bonded mode here. With a bond, the pup panels unlock in cascade: at level 7 only pup1's
	/// lock lifts, and at level 10 or more both do. Owning a pup counts as meeting that pup's
	/// level, but pup2 is checked only after pup1 passes.
	/// </summary>
	public void EnteredDen()
	{
		isInDen = true;

		NGUITools.SetActive(outsideActions, false);
		NGUITools.SetActive(denActions, true);

		if (!denIsDiscovered)
		{
			MakeAnnouncement("Pride Rock Discovered!");
			denIsDiscovered = true;
			PlayerPrefs.SetInt("DenFound", 1);
			denMapIcon.spriteName = "houseIcon";
		}
		
		if (mateIsFollowing)
		{
			var mateScript = mateAnimals[followingMateIndex].GetComponent<MateBehaviorController>();
			mateScript.SetBondedMode(true);
			mateIsFollowing = false;
		}
		if (mateIsBonded)
		{
			foreach (GameObject mate in mateAnimals)
			{
				var mateScript = mate.GetComponent<MateBehaviorController>();
				if (mateScript.isBonded)
				{
					mateScript.EnteredDen();
				}
			}
			NGUITools.SetActive(mateLockedPanel, false);
			
			if (curLevel >= pup1UnlockLevel || hasPup1)
			{
				NGUITools.SetActive(pup1LockedPanel, false);

				if (curLevel >= pup2UnlockLevel || hasPup2)
				{
					NGUITools.SetActive(pup2LockedPanel, false);
				}
			}

			if (hasPup1)
			{
				pup1Animal.GetComponent<MateBehaviorController>().EnteredDen();

				NGUITools.SetActive(pup1AvailablePanel, false);
				
				if (hasPup2)
				{
					pup2Animal.GetComponent<MateBehaviorController>().EnteredDen();
					
					NGUITools.SetActive(pup2AvailablePanel, false);
				}
			}
		}
	}

	/// <summary>
	/// Only the pup calls check for missing objects. The outside buttons come back last.
	/// </summary>
	public void ExitDen()
	{
		isInDen = false;

		if (mateIsBonded)
		{
			foreach (GameObject mate in mateAnimals)
			{
				var mateScript = mate.GetComponent<MateBehaviorController>();
				if (mateScript.isBonded)
				{
					mateScript.ExitDen();
				}
			}
			if (hasPup1 && pup1Animal != null)
			{
				pup1Animal.GetComponent<MateBehaviorController>().ExitDen();

				if (hasPup2 && pup2Animal != null)
				{
					pup2Animal.GetComponent<MateBehaviorController>().ExitDen();
				}
			}
		}
		
		NGUITools.SetActive(outsideActions, true);
		NGUITools.SetActive(denActions, false);
	}

	public Vector3 GetDenCenter()
	{
		return denCenterTransform.position;
	}
	#endregion

	/// <summary>
	/// Returns the first text whose follow target is empty, or null when all are in use.
	/// </summary>
	public HUDText GetFreeDamageText()
	{
		foreach (var hudText in damageTexts)
		{
			if (hudText.GetComponent<UIFollowTarget>().target == null)
				return hudText;
		}
		return null;
	}

	private void ShowSettingsPanel()
	{
		DeactivateAllPanels();
		NGUITools.SetActive(settingsPanel, true);

		HandleVolumeSprites();

		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}

	/// <summary>
	/// Fills the first volumeLevel slots: level 3 fills slots 0–2 and empties the rest.
	/// </summary>
	private void HandleVolumeSprites()
	{
		for (int i = 0; i < volumeSprites.Length; i++)
		{
			if (i < volumeLevel)
			{
				volumeSprites[i].spriteName = "Slot2Filled";
			}
			else
			{
				volumeSprites[i].spriteName = "Slot 2";
			}
		}
	}

	/// <summary>
	/// Capped at the number of slots. Volume is the level over ten, so ten slots reach full volume.
	/// </summary>
	private void VolumeUp()
	{
		if (volumeLevel < volumeSprites.Length)
		{
			volumeLevel++;
			HandleVolumeSprites();
			AudioListener.volume = volumeLevel / 10f;
			AudioSource.PlayClipAtPoint(volumeUpSoundClip, Vector3.zero);
		}
	}

	/// <summary>
	/// Stops at 0, which mutes the listener.
	/// </summary>
	private void VolumeDown()
	{
		if (volumeLevel > 0)
		{
			volumeLevel--;
			HandleVolumeSprites();
			AudioListener.volume = volumeLevel / 10f;
			AudioSource.PlayClipAtPoint(volumeDownSoundClip, Vector3.zero);
		}
	}

	/// <summary>
	/// Saves the choice as ControlSettings 1. The first call of either setter, the one from Start,
	/// clears initSet without a sound, and later calls play a click.
	/// </summary>
	private void SetDualJoysticks()
	{
		curPlayer.SetInvertedJoysticks(true);

		PlayerPrefs.SetInt("ControlSettings", 1);

		if (!initSet) {
			AudioSource.PlayClipAtPoint(uiClickSound3, Vector3.zero);
		}
		else {
			initSet = false;
		}
	}

	private void SetSingleJoysticks()
	{
		curPlayer.SetInvertedJoysticks(false);

		PlayerPrefs.SetInt("ControlSettings", 0);

		if (!initSet) {
			AudioSource.PlayClipAtPoint(uiClickSound3, Vector3.zero);
		}
		else {
			initSet = false;
		}
	}

	/// <summary>
	/// True until the first joystick setter runs, which is the call from Start.
	/// </summary>
	private bool initSet = true;

	/// <summary>
	/// Also refreshes the saved counters and the chest sprites. The egg count starts at 1, adds one
	/// per bonded mate, then adds 2 with pup2 or 1 with pup1 alone: one mate and both pups give 4.
	/// </summary>
	private void ShowStatsPanel()
	{
		DeactivateAllPanels();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(statsPanel, true);

		
		stats_dinosDefeatedLabel.text = PlayerPrefs.GetInt("DinosDefeated").ToString();
		stats_dinosEatenLabel.text = PlayerPrefs.GetInt("DinosEaten").ToString();

		int totalEggsEaten = 1;
		foreach (GameObject mate in mateAnimals)
		{
			var mateScript = mate.GetComponent<MateBehaviorController>();
			if (mateScript.isBonded)  totalEggsEaten++;
		}
		if (hasPup2)
		{
			totalEggsEaten += 2;
		}
		else if (hasPup1)
		{
			totalEggsEaten++;
		}
		stats_eggsEatenLabel.text = totalEggsEaten.ToString();
		
		// The chest total is shown against a fixed 8.
		stats_bonesFoundLabel.text = PlayerPrefs.GetInt("BonesFound").ToString() + "/8";
		for(int i = 0; i < treasureChestSprites.Length; i++)
		{
			treasureChestSprites[i].enabled = chestsFound[i];
		}

		if (mateIsBonded)
		{
			NGUITools.SetActive(mateLockedPanel, false);
			
			if (curLevel >= pup1UnlockLevel|| hasPup1)
			{
				NGUITools.SetActive(pup1LockedPanel, false);

				if (curLevel >= pup2UnlockLevel|| hasPup2)
				{
					NGUITools.SetActive(pup2LockedPanel, false);
				}
			}

			if (hasPup1)
			{
				NGUITools.SetActive(pup1AvailablePanel, false);
				if (hasPup2)
				{
					NGUITools.SetActive(pup2AvailablePanel, false);
				}
			}
		}
	}

	/// <summary>
	/// Each chest button passes its own index from 0 to 7.
	/// </summary>
	private void OpenChest0()
	{
		OpenChest(0);
	}

	private void OpenChest1()
	{
		OpenChest(1);
	}

	private void OpenChest2()
	{
		OpenChest(2);
	}

	private void OpenChest3()
	{
		OpenChest(3);
	}

	private void OpenChest4()
	{
		OpenChest(4);
	}

	private void OpenChest5()
	{
		OpenChest(5);
	}

	private void OpenChest6()
	{
		OpenChest(6);
	}

	private void OpenChest7()
	{
		OpenChest(7);
	}

	/// <summary>
	/// A click on a chest not yet found is ignored.
	/// </summary>
	private void OpenChest(int chestIndex)
	{
		if (chestsFound[chestIndex])
			ShowAnimalFact(chestIndex);
	}

	/// <summary>
	/// Facts are numbered from 1 for display: chest 0 shows "Fact #1".
	/// </summary>
	private void ShowAnimalFact(int factIndex)
	{
		AudioSource.PlayClipAtPoint(showFactSoundClip, Vector3.zero);
		NGUITools.SetActive(animalFactPanel, true);

		animalFactPanelTweenScale.Play(true);
		animalFactPanelTweenScale.Reset();

		animalFactPanelTitle.text = "Fact #" + (factIndex + 1).ToString();
		animalFactLabel.text = animalFacts[factIndex];
	}

	private void CloseFactPanel()
	{
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
		NGUITools.SetActive(animalFactPanel, false);
	}

	private void ShowMapPanel()
	{
		DeactivateAllPanels();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(mapPanel, true);
		StartCoroutine("UpdatePlayerMapPosition");
	}

	/// <summary>
	/// Every 0.5 s while the map is active, world x and z are scaled by 175 / 500 onto the map, so
	/// a player at x 250, z −100 sits at 87.5, −35.
	/// </summary>
	IEnumerator UpdatePlayerMapPosition()
	{
		while (mapPanel.activeSelf)
		{
			var playPos = curPlayer.transform.position;
			var mapBounds = 175;
			map_PlayerIconTransform.localPosition = new Vector3(mapBounds * (playPos.x / 500), mapBounds * (playPos.z / 500), 0);

			yield return new WaitForSeconds(0.5f);
		}
	}

	private void ShowInfoPanel()
	{
		DeactivateAllPanels();
		NGUITools.SetActive(infoPanel, true);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}

	private void ShowSurvivalPanel()
	{
		NGUITools.SetActive(info_survivalPanel, true);
		NGUITools.SetActive(info_dinoInfoPanel, false);
		NGUITools.SetActive(info_controlsPanel, false);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}

	private void ShowControlsPanel()
	{
		NGUITools.SetActive(info_survivalPanel, false);
		NGUITools.SetActive(info_dinoInfoPanel, false);
		NGUITools.SetActive(info_controlsPanel, true);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}

	private void ShowDinoInfoPanel()
	{
		NGUITools.SetActive(info_survivalPanel, false);
		NGUITools.SetActive(info_dinoInfoPanel, true);
		NGUITools.SetActive(info_controlsPanel, false);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);

		// The panel always opens on the first entry.
		infoDinoIndex = 0;
		ShowDinoInfo();
	}

	/// <summary>
	/// Overwritten with 0 whenever the dino info tab opens.
	/// </summary>
	private int infoDinoIndex = 1;

	private void NextDinosaurInfo()
	{
		infoDinoIndex++;
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		// Wraps past the last entry back to 0.
		if (infoDinoIndex >= dinosaurInformationArray.Length)
			infoDinoIndex = 0;

		ShowDinoInfo();
	}

	private void LastDinosaurInfo()
	{
		infoDinoIndex--;
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		// Wraps below 0 to the last entry: with four entries, going back from 0 lands on 3.
		if (infoDinoIndex < 0)
			infoDinoIndex = dinosaurInformationArray.Length - 1;

		ShowDinoInfo();
	}

	private void ShowDinoInfo()
	{
		var dinoInfo = dinosaurInformationArray[infoDinoIndex];

		info_DinoNameLabel.text = dinoInfo.dinoName.ToUpper();
		info_DinoPictureSprite.spriteName = dinoInfo.dinoPicName;
		info_AggressionSlider.sliderValue = dinoInfo.aggressionAmount;
		info_healthSlider.sliderValue = dinoInfo.healthAmount;
		info_attackSlider.sliderValue = dinoInfo.attackAmount;
		info_speedSlider.sliderValue = dinoInfo.speedAmount;
	}

	/// <summary>
	/// Lifts the lock on items whose level is reached and labels locked ones with their level, e.g.
	/// "LVL 10". Locks are never put back here.
	/// </summary>
	private void ShowColorsPanel()
	{
		DeactivateAllPanels();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(altAnimalColorsPanel, true);
		
		for (int i = 0; i < colorUnlockables.Length; i++)
		{
			var curUnlockable = colorUnlockables[i];
			if (curLevel >= curUnlockable.lockedUntilLevel)
			{
				NGUITools.SetActive(curUnlockable.lockPanel, false);
				curUnlockable.itemLabel.text = curUnlockable.name;
			}
			else
			{
				curUnlockable.itemLabel.text = "LVL " + curUnlockable.lockedUntilLevel;
			}
		}
	}

	/// <summary>
	/// Each SetColor method applies texture N−1 and saves that index as colorIndex for Start to
	/// reload.
	/// </summary>
	private void SetColor1()
	{
		playerMat.mainTexture = altAnimalColors[0];
		PlayerPrefs.SetInt("colorIndex", 0);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	private void SetColor2()
	{
		playerMat.mainTexture = altAnimalColors[1];
		PlayerPrefs.SetInt("colorIndex", 1);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	private void SetColor3()
	{
		playerMat.mainTexture = altAnimalColors[2];
		PlayerPrefs.SetInt("colorIndex", 2);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	private void SetColor4()
	{
		playerMat.mainTexture = altAnimalColors[3];
		PlayerPrefs.SetInt("colorIndex", 3);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	private void SetColor5()
	{
		playerMat.mainTexture = altAnimalColors[4];
		PlayerPrefs.SetInt("colorIndex", 4);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	private void SetColor6()
	{
		playerMat.mainTexture = altAnimalColors[5];
		PlayerPrefs.SetInt("colorIndex", 5);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	private void SetColor7()
	{
		playerMat.mainTexture = altAnimalColors[6];
		PlayerPrefs.SetInt("colorIndex", 6);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	private void SetColor8()
	{
		playerMat.mainTexture = altAnimalColors[7];
		PlayerPrefs.SetInt("colorIndex", 7);
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	/// <summary>
	/// Also stops the map tracking coroutine by name, which works because ShowMapPanel started it
	/// by name.
	/// </summary>
	private void DeactivateAllPanels()
	{
		NGUITools.SetActive(mapPanel, false);
		NGUITools.SetActive(statsPanel, false);
		NGUITools.SetActive(infoPanel, false);
		NGUITools.SetActive(denPanel, false);
		NGUITools.SetActive(settingsPanel, false);
		NGUITools.SetActive(altAnimalColorsPanel, false);
		StopCoroutine("UpdatePlayerMapPosition");
	}
	/// <summary>
	/// Opening always lands on the stats tab and hides the reset prompt. Closing also closes every
	/// tab.
	/// </summary>
	private void ToggleHUDPanel()
	{
		if (hudPanel.activeSelf)
		{
			DeactivateAllPanels();
			NGUITools.SetActive(hudPanel, false);
		}
		else
		{
			NGUITools.SetActive(hudPanel, true);
			NGUITools.SetActive(resetPromptPanel, false);
			ShowStatsPanel();
		}
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	/// <summary>
	/// The prompt is shown after the toggle, because opening the HUD hides it. From a closed HUD
	/// this opens the stats tab with the prompt on top.
	/// </summary>
	private void PromptForReset()
	{
		ToggleHUDPanel();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(resetPromptPanel, true);
	}
	/// <summary>
	/// Wipes every saved key and puts the player back to level 1. PlayerKilled schedules ResetGame
	/// 4.5 s later, and denIsDiscovered is cleared before that runs, so the respawn uses
	/// playerSpawnPoint. SetColor1 then writes colorIndex 0 back into the fresh save. Mates return
	/// to level 1 stats at random spawners, and any pups are destroyed.
	/// </summary>
	private void ResetData()
	{
		NGUITools.SetActive(resetPromptPanel, false);

		PlayerPrefs.DeleteAll();
		curLevel = 1;
		maxHealth = 100;
		curExperience = 0;
		experienceToNextLevel = 1000;
		UpdateExperienceDisplay();
		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		PlayerKilled();

		foreach (GameObject mate in mateAnimals)
		{
			mate.GetComponent<MateBehaviorController>().ResetMate();
			mate.GetComponent<MateAggressiveScript>().UpdateStatsForLevel(1);
			mate.transform.position = enemySpawnPoints[Random.Range(0, enemySpawnPoints.Length)].transform.position;
		}
		mateIsBonded = false;
		mateIsFollowing = false;
		mateCurExperience = 1;
		mateExperienceToNextLevel = 1000;
		pup1CurExperience = 1;
		pup1ExperienceToNextLevel = 1000;
		pup2CurExperience = 1;
		pup2ExperienceToNextLevel = 1000;

		// Treats and chests found are kept in memory too, and would be saved again.
		chestsFound = new bool[8];
		for (int i = 0; i < treatCounts.Length; i++)
		{
			treatCounts[i] = 0;
			treatCountLabels[i].text = "0x";
		}

		denIsDiscovered = false;

		SetColor1();
		
		NGUITools.SetActive(mateLockedPanel, true);
		if (hasPup1)
		{
			Destroy(pup1Animal);
			hasPup1 = false;

			NGUITools.SetActive(pup1LockedPanel, true);
			NGUITools.SetActive(pup1AvailablePanel, true);
		}
		if (hasPup2)
		{
			Destroy(pup2Animal);
			hasPup2 = false;

			NGUITools.SetActive(pup2LockedPanel, true);
			NGUITools.SetActive(pup2AvailablePanel, true);
		}
	}

	/// <summary>
	/// Closes the prompt and leaves saved data as it is.
	/// </summary>
	private void CancelReset()
	{
		NGUITools.SetActive(resetPromptPanel, false);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}

	private void VisitFacebook()
	{
		Application.OpenURL("http://www.facebook.com/garsaria");
	}
	private void VisitTwitter()
	{
		Application.OpenURL("http://www.twitter.com/garsaria");
	}
	private void MoreGames()
	{
		Application.OpenURL("market://search?q=Gluten Free Games");
	}

	private void RateThisGame()
	{
		myUnirateHandler.UniRateUserWantToRate();
	}

	private void VisitGame1()
	{
		Application.OpenURL("market://details?q=pname:com.garsaria.dinosaursimulator");
	}

	private void VisitGame2()
	{
		Application.OpenURL("market://details?q=pname:com.garsaria.foxsimulator");
	}
}
