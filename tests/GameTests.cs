/*
 * Drives the game end to end through text commands, then checks scene fields, HUD widgets, saved
 * prefs and printed host output. The constructor sends host output into a per-test list, resets
 * prefs and starts scene 1, so each test begins from a fresh game. Tests that need saved progress
 * write prefs and call Scene.Start again. Helpers fetch members by name through Scene.Get and cast
 * them to the widget type being read. Every test shares one static scene, so the assembly
 * attribute makes them run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The engine stand-in is one static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the game does, through the example's scene and commands, read off the
/// HUD where it shows.
/// </summary>
public class GameTests
{
	/// <summary>
	/// xUnit builds a new GameTests for each test, so this list holds only the lines printed during
	/// the current test.
	/// </summary>
	readonly List<string> printed = new List<string>();

	public GameTests()
	{
		// Host.print is static, so it is pointed at this instance's list on every construction;
		// otherwise output would go to an earlier test's list.
		Host.print = printed.Add;
		PlayerPrefs.UseFile(null);
		// Start reads saved progress, so prefs must be in their wanted state before it runs.
		Scene.Start(1);
	}

	/// <summary>
	/// Lines run in order, and an assertion after Run sees the effect of every line, including the
	/// game time a wait line lets pass.
	/// </summary>
	static void Run(params string[] lines) { foreach (string line in lines) Commands.Run(line); }
	/// <summary>
	/// Looks a member up by its name string on any owner; the caller casts the result to the type
	/// it expects.
	/// </summary>
	static object Get(object owner, string field) { return Scene.Get(owner, field); }
	static string Label(string field) { return ((UILabel)Get(Scene.sim, field)).text; }
	static float Slider(string field) { return ((UISlider)Get(Scene.sim, field)).sliderValue; }
	static bool On(string field) { return ((GameObject)Get(Scene.sim, field)).activeSelf; }
	/// <summary>
	/// Goes two steps, from the skill object on SimManager to its cooldownSprite; fillAmount is
	/// above 0 while that skill is cooling down.
	/// </summary>
	static float Fill(string skill) { return ((UISprite)Get(Get(Scene.sim, skill), "cooldownSprite")).fillAmount; }
	static Transform Player { get { return Scene.player.transform; } }
	/// <summary>
	/// Gives the name of the clip the object's Animation is playing, such as sit, sleep, howl or
	/// death.
	/// </summary>
	static string Clip(string name) { return Host.Find(name).GetComponent<Animation>().playing; }
	static MateBehaviorController Mate(string name) { return Host.Find(name).GetComponent<MateBehaviorController>(); }
	/// <summary>
	/// The boxed curHealth is cast straight to int, so the cast fails unless the member holds an
	/// int.
	/// </summary>
	static int Health(GameObject enemy) { return (int)Get(enemy.GetComponent<EnemyAggressiveScript>(), "curHealth"); }

	static List<GameObject> Spawn(string spawner)
	{
		// Entering the spawner's trigger with spawnEnabler starts it, and the 0.1 s wait lets it
		// place its group before myDinos is read.
		Run("send " + spawner + " OnTriggerEnter spawnEnabler", "wait 0.1");
		// ToList copies the group, so the caller keeps the same objects even if the spawner later
		// changes its own list.
		return ((ProximityEnemySpawner)Host.Find(spawner).GetComponent<ProximityEnemySpawner>()).myDinos.ToList();
	}

	static void Bond()
	{
		// The player must be inside mate0's trigger for MakeBond to bond mate0, just as the bond
		// button appears only inside that trigger.
		Run("send player OnTriggerEnter mate0Trigger", "send SimManager MakeBond");
	}

	[Fact]
	public void Start_RestoresSavedProgressAndFillsTheWorld()
	{
		// The constructor has already started with empty prefs, so the progress is written first
		// and the scene is started again.
		foreach (string key in new[] { "DenFound", "HasMate", "Mate1", "HasPup1", "ControlSettings", "Fossil4" }) PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.SetInt("curLevel", 3);
		PlayerPrefs.SetInt("curExperience", 500);
		PlayerPrefs.SetInt("TreatCount1", 2);
		PlayerPrefs.SetInt("colorIndex", 2);
		Scene.Start(1);

		Assert.Equal("3", Label("stats_levelLabel"));
		// At level 3 with 500 experience the label shows current over the next threshold,
		// 500/2,000.
		Assert.Equal("500/2,000", Label("experienceLabel"));
		Assert.Equal("2x", ((UILabel[])Get(Scene.sim, "treatCountLabels"))[1].text);
		// DenFound makes the shark start at the den center, and that is also why den actions show
		// instead of outside actions.
		Assert.True(Vector3.Distance(Scene.denCenter, Player.position) < 0.01f);
		Assert.True(On("denActions") && !On("outsideActions"));
		// Mate1 restores that mate's bond only, so mate0 stays unbonded.
		Assert.True(Mate("mate1").isBonded && !Mate("mate0").isBonded);
		Assert.NotNull(Host.Find("pup1-1"));
		Run("wait 3");
		// The restored pup gets three seconds to move, and by then it must be within 70 units of
		// the den.
		Assert.True(Vector3.Distance(Scene.denCenter, Host.Find("pup1-1").transform.position) < 70f);
		Transform poolHolder = (Transform)Get(Scene.sim, "dinoPoolHolder");
		Assert.Same(poolHolder.gameObject.transform, poolHolder);
		// A saved colorIndex of 2 selects the texture named sharkColor3; the colours test shows
		// SetColor4 saving index 3.
		Assert.Equal("sharkColor3", ((Material)Get(Scene.sim, "playerMat")).mainTexture.name);
		// A ControlSettings value of 1 leaves the joysticks uninverted.
		Assert.False((bool)Get(Scene.player, "isInvertedJoysticks"));
		// The first snack fish pool holds 12 before anything spawns; the spawning test expects the
		// same 12 once a group is returned.
		Assert.Equal(12, ((SimManager.Dinosaurs[])Get(Scene.sim, "snackFishList"))[0].amountInPool);
		Assert.NotNull(Host.Find("chest7-1"));
		// Fossil4 marks chest 4 as found, so chest4-1 is gone while chest7-1 is still there.
		Assert.Null(Host.Find("chest4-1"));
		Assert.True(Host.Find("fighterSpawner0").activeInHierarchy);
		Assert.True(Scene.sim.isDaytime);
	}

	[Fact]
	public void Swim_SticksAndKeysPushAndTurn_WaterExitAndEntrySwitchGravityAndThirst()
	{
		Run("key W 1");
		// Holding W for one second moves the shark forward along +z from its start.
		Assert.True(Player.position.z > 1f);
		float heading = Player.eulerAngles.y;
		Run("key D 1");
		// LerpAngle with t of 1 takes the short way around, so a turn across 0 measures truly:
		// from 355 to 5 gives 365, a change of 10.
		Assert.True(Math.Abs(Mathf.LerpAngle(heading, Player.eulerAngles.y, 1f) - heading) > 10f);
		float z = Player.position.z;
		// The speed stick is held for one second and then released. Only the z change is measured,
		// because x and y are copied from the current position.
		Run("stick speed 0 96", "wait 1", "stick speed 0 0");
		Assert.True(Vector3.Distance(Player.position, new Vector3(Player.position.x, Player.position.y, z)) > 1f);

		float thirst = Slider("thirstSlider");
		// Leaving the water turns gravity on, so within a second the shark falls faster than 5 per
		// second and thirst drains.
		Run("send player OnTriggerExit water", "wait 1");
		Assert.True(Scene.player.rigidbody.useGravity);
		Assert.True(Scene.player.rigidbody.velocity.y < -5f);
		Assert.True(Slider("thirstSlider") < thirst);
		Run("send player OnTriggerEnter water");
		Assert.False(Scene.player.rigidbody.useGravity);
	}

	[Fact]
	public void Bite_OpensTheMouthBriefly_HurtsThenEatsEnemies_AndFeedsOnSnacks()
	{
		SphereCollider mouth = (SphereCollider)Get(Scene.player, "mouthCollider");
		// A bite enables the mouth collider and turns it off again within 0.3 s.
		Run("key H");
		Assert.True(mouth.enabled);
		Run("wait 0.3");
		Assert.False(mouth.enabled);

		GameObject fighter = Spawn("fighterSpawner0")[0];
		Run("send player BiteEnemy " + fighter.name);
		// A single bite hurts the fighter without killing it.
		Assert.True(fighter.GetComponent<EnemyAggressiveScript>().GetCurHealthPercentage() < 1f);
		while (fighter.activeSelf) Run("send player BiteEnemy " + fighter.name);
		// Biting until the fighter deactivates eats it and records one in DinosEaten.
		Assert.Equal(1, PlayerPrefs.GetInt("DinosEaten"));

		GameObject fish = Spawn("fishSpawner0")[0];
		// EatSnack parents the fish to the mouth, so after a second of swimming it still sits at
		// mouthTreatPosition.
		Run("send player EatSnack " + fish.name, "key W 1");
		Assert.Same(mouth.transform, fish.transform.parent);
		Assert.True(Vector3.Distance(fish.transform.position, ((Transform)Get(Scene.player, "mouthTreatPosition")).position) < 0.01f);

		float hunger = Slider("hungerSlider");
		Run("send player EatSeagull seagull", "send player EatEgg egg", "wait 0.5");
		// The seagull is destroyed, but the egg is only deactivated. Eating both raises hunger,
		// and the egg counts in EggsEaten.
		Assert.Null(Host.Find("seagull"));
		Assert.False(Host.Find("egg").activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("EggsEaten"));
		Assert.True(Slider("hungerSlider") > hunger);
	}

	[Fact]
	public void Swipe_TurnsItsColliderOnThenOff_HitsForHalf_LeavesABodyToEat_AndPouncesWhileRunning()
	{
		SphereCollider swipe = (SphereCollider)Get(Scene.player, "swipeCollider");
		// The swipe collider stays on longer than the bite's, but it is off by 0.5 s.
		Run("key J");
		Assert.True(swipe.enabled);
		Run("wait 0.5");
		Assert.False(swipe.enabled);

		GameObject fighter = Spawn("fighterSpawner0")[0];
		int health = Health(fighter);
		Run("send player SwipeEnemy " + fighter.name);
		// Each swipe takes away half of the player's attackDamage.
		Assert.Equal(health - Scene.player.attackDamage / 2, Health(fighter));
		while (Health(fighter) > 0) Run("send player SwipeEnemy " + fighter.name);
		// Swiping to zero health leaves the body active, and only a bite then eats it.
		Assert.True(fighter.activeSelf);
		Run("send player BiteEnemy " + fighter.name);
		Assert.False(fighter.activeSelf);

		// After a second's pause, running, swimming and swiping gives a pounce faster than 40, and
		// the pounce stops within 0.3 s.
		Run("wait 1", "key L", "key W 0.5", "key J");
		Assert.True(Scene.player.rigidbody.velocity.magnitude > 40f);
		Run("wait 0.3");
		Assert.True(Scene.player.rigidbody.velocity.magnitude < 1f);
	}

	[Fact]
	public void Roar_MakesEnemiesWithin20React_CoolsDownForTwoSeconds_AndStunStopsAttacks()
	{
		List<GameObject> fighters = Spawn("fighterSpawner1");
		List<GameObject> fish = Spawn("fishSpawner0");
		// From 10 units away the roar makes the fighter aggressive. The fish spawned elsewhere do
		// not flee, and the roar cooldown starts almost full.
		Player.position = fighters[0].transform.position + new Vector3(0f, 0f, 10f);
		Run("key K");
		Assert.True((bool)Get(fighters[0].GetComponent<EnemyAggressiveScript>(), "isAggressive"));
		Assert.DoesNotContain(fish, f => (bool)Get(f.GetComponent<EnemyIdleBehavior>(), "isFleeing"));
		Assert.True(Fill("roarCooldownSprite") > 0.9f);

		Player.position = fish[0].transform.position;
		// A second roar inside the two second cooldown does nothing, but after the wait the same
		// roar makes the nearby fish flee.
		Run("key K");
		Assert.False((bool)Get(fish[0].GetComponent<EnemyIdleBehavior>(), "isFleeing"));
		Run("wait 2", "key K");
		Assert.True((bool)Get(fish[0].GetComponent<EnemyIdleBehavior>(), "isFleeing"));

		// A stunned fighter 2 units away leaves health full for 2.5 s, and it hurts the shark
		// within the next 2 s.
		Run("send player StunEnemy " + fighters[0].name);
		Player.position = fighters[0].transform.position + new Vector3(0f, 0f, 2f);
		Run("wait 2.5");
		Assert.Equal(1f, Slider("healthSlider"));
		Run("wait 2");
		Assert.True(Slider("healthSlider") < 1f);
	}

	[Fact]
	public void Run_BoostsForThreeSeconds_DrainsEnergy_AndStopsWhenEnergyRunsOut()
	{
		Run("key L", "wait 1");
		// Running raises forceMultiplier from 20 to 30, drains energy and starts the run cooldown.
		// After three seconds it drops back to 20.
		Assert.Equal(30f, (float)Get(Scene.player, "forceMultiplier"));
		Assert.True(Slider("energySlider") < 1f && Fill("runCooldownSprite") > 0f);
		Run("wait 2");
		Assert.Equal(20f, (float)Get(Scene.player, "forceMultiplier"));

		// Repeated runs and a roar empty the energy. Once HasEnergy is false, a run no longer
		// raises the multiplier.
		Run("key L", "wait 3", "key L", "wait 3", "key L", "wait 3", "key K", "wait 1", "key L", "wait 2");
		Assert.False(Scene.sim.HasEnergy());
		Assert.Equal(20f, (float)Get(Scene.player, "forceMultiplier"));
		Run("key L");
		Assert.Equal(20f, (float)Get(Scene.player, "forceMultiplier"));
	}

	[Fact]
	public void Combat_AnEnemyHurtsTheSharkUntilItDiesAndRespawns_AndAKillGivesExperienceATreatAndACount()
	{
		GameObject fighter = Spawn("fighterSpawner0")[0];
		Run("send player BiteEnemy " + fighter.name);
		// Polls in half-second steps for at most 10 s until the first hit, so a broken game fails
		// the test instead of hanging it.
		for (int i = 0; i < 20 && Slider("healthSlider") == 1f; i++) Run("wait 0.5");
		// Damage to the shark shows on its HUD text as a negative number.
		Assert.StartsWith("-", ((HUDText)Get(Scene.player, "myHudText")).shown);
		// Waits up to 60 s for the death clip, again bounded so the test ends.
		for (int i = 0; i < 120 && Clip("player") != "death"; i++) Run("wait 0.5");
		Assert.Equal("death", Clip("player"));
		// Five seconds after death the shark is back at spawnPoint with full health, and the
		// fighter is no longer aggressive.
		Run("wait 5");
		Assert.Equal("100/100", Label("stats_healthLabel"));
		Assert.True(Vector3.Distance(Scene.spawnPoint, Player.position) < 0.5f);
		Assert.False((bool)Get(fighter.GetComponent<EnemyAggressiveScript>(), "isAggressive"));

		while (Health(fighter) > 0) Run("send player SwipeEnemy " + fighter.name);
		// The kill shows the fighter's killExperience as a gain, and exactly one treat label reads
		// 1x.
		Assert.Equal("+" + Get(fighter.GetComponent<EnemyAggressiveScript>(), "killExperience") + " EXP", Label("experienceGainLabel"));
		Assert.Single((UILabel[])Get(Scene.sim, "treatCountLabels"), l => l.text == "1x");
		Run("send SimManager ShowStatsPanel");
		Assert.Equal("1", Label("stats_dinosDefeatedLabel"));
	}

	[Fact]
	public void SurvivalStats_HungerAndThirstDrain_ThirstAndStarvingHurt_AndDrinkingRefills()
	{
		// Ten seconds take hunger below half. Fourteen seconds out of water empty thirst, and then
		// the shark loses health.
		Run("wait 10");
		Assert.True(Slider("hungerSlider") < 0.5f);
		Run("send player OnTriggerExit water", "wait 14");
		Assert.Equal(0f, Slider("thirstSlider"));
		Assert.True(Slider("healthSlider") < 1f);

		// Drinking on land refills some thirst and starts the drink cooldown.
		Run("send SimManager ShowDrinkButton 1", "send SimManager DrinkWater 2", "wait 1");
		Assert.True(On("drinkButton"));
		Assert.True(Slider("thirstSlider") > 0f && Fill("drinkCooldownSprite") > 0f);

		Run("send player OnTriggerEnter water");
		// Waits up to 300 s, stopping at death, for hunger to reach 0.
		for (int i = 0; i < 300 && Clip("player") != "death"; i++) Run("wait 1");
		Assert.Equal(0f, Slider("hungerSlider"));
	}

	[Fact]
	public void Experience_LevelsUpGrowingTheShark_SavesIt_AndTheFamilyShares()
	{
		// The bond comes first so the mate's level label can be checked after the level up.
		Bond();
		// Five snacks, a seagull and an egg take the shark from level 1 to 2, with 50 left over
		// toward the next threshold of 1,500.
		foreach (GameObject fish in Spawn("fishSpawner0").Take(5)) Run("send player EatSnack " + fish.name);
		Run("send player EatSeagull seagull", "send player EatEgg egg");
		Run("wait 0.1");
		Assert.Equal("2", Label("stats_levelLabel"));
		Assert.Equal("50/1,500", Label("experienceLabel"));
		// The backreference requires current and maximum health to be the same number from 120 to
		// 129, which means full health after the raise.
		Assert.Matches("^(12[0-9])/\\1$", Label("stats_healthLabel"));
		Assert.Equal("3", Label("stats_attackLabel"));
		// At level 2 the shark's scale grows to 1.51, checked to three decimals.
		Assert.Equal(1.51f, Player.localScale.x, 3);
		Assert.Equal("LEVEL UP!", Label("announcementLabel"));
		Assert.Equal(2, PlayerPrefs.GetInt("curLevel"));
		Assert.Equal("2", Label("mate_levelLabel"));
	}

	[Fact]
	public void Spawning_FillsFromThePools_PeopleOnlyByDay_AndReturnsThemTenSecondsAfterThePlayerLeaves()
	{
		List<GameObject> fish = Spawn("fishSpawner0");
		// A group of 5 to 9 fish spawns active within 30 units of the spawner's area.
		Assert.InRange(fish.Count, 5, 9);
		Assert.All(fish, f => Assert.True(f.activeSelf && Vector3.Distance(f.transform.position, new Vector3(10f, -5f, -10f)) < 30f));
		// After the player leaves, the group stays out 9.9 s and is gone by 10.1 s, and the pool
		// is back to 12.
		Run("send fishSpawner0 OnTriggerExit spawnEnabler", "wait 9.9");
		Assert.All(fish, f => Assert.True(f.activeSelf));
		Run("wait 0.2");
		Assert.All(fish, f => Assert.False(f.activeSelf));
		Assert.Equal(12, ((SimManager.Dinosaurs[])Get(Scene.sim, "snackFishList"))[0].amountInPool);

		// a group that the player comes back to within 10 s swims again once it is home
		fish = Spawn("fishSpawner0");
		// Coming back after 3 s keeps the same group. Once it is home, 8 s later, its first fish
		// moves more than 1 unit in a second.
		Run("send fishSpawner0 OnTriggerExit spawnEnabler", "wait 3");
		Spawn("fishSpawner0");
		Run("wait 8");
		Vector3 before = fish[0].transform.position;
		Run("wait 1");
		Assert.True(Vector3.Distance(before, fish[0].transform.position) > 1f);

		// PackSleep during the day turns it to night, and then the person spawner gives nothing.
		Run("send SimManager PackSleep", "wait 5");
		Assert.False(Scene.sim.isDaytime);
		Assert.Empty(Spawn("personSpawner0"));
		// Leaving for over 10 s and sleeping back to day lets people spawn again.
		Run("send personSpawner0 OnTriggerExit spawnEnabler", "wait 10.1", "send SimManager PackSleep", "wait 5");
		Assert.NotEmpty(Spawn("personSpawner0"));

		// draws that leave every fighter pool short of its maxToSpawn get none instead of freezing the game
		Assert.True(Task.Run(() => { for (int i = 0; i < 7; i++) Scene.sim.GetDinosaurs(); }).Wait(5000));
		Assert.Empty(Scene.sim.GetDinosaurs());
	}

	[Fact]
	public void TargetPanel_ShowsTheBittenEnemy_HidesAfterTenSeconds_AndTheFamilyAttacksIt()
	{
		Bond();
		Run("wait 8");
		GameObject fighter = Spawn("fighterSpawner0")[0];
		// A bite opens the target panel for that enemy. The sprite name is its lowercased name
		// plus Target, and the slider shows its health fraction.
		Run("send player BiteEnemy " + fighter.name);
		EnemyAggressiveScript enemy = fighter.GetComponent<EnemyAggressiveScript>();
		Assert.True(On("targetPanel"));
		Assert.Equal(enemy.enemyName, Label("targetNameLabel"));
		Assert.Equal(enemy.enemyName.ToLower() + "Target", ((UISprite)Get(Scene.sim, "targetPicSprite")).spriteName);
		Assert.Equal(enemy.GetCurHealthPercentage(), Slider("targetHealthSlider"));
		int health = Health(fighter);
		// With no new bite the panel hides after 10 s, and the bonded mate has hurt the fighter by
		// then.
		Run("wait 10.1");
		Assert.False(On("targetPanel"));
		Assert.True(Health(fighter) < health);
	}

	[Fact]
	public void Chests_CollectedAndSaved_ShowInTheChestPanel_AndFoundOnesOpenTheirFact()
	{
		// Touching chest3-1 removes it, announces it and saves Fossil3.
		Run("send player OnTriggerEnter chest3-1");
		Assert.Null(Host.Find("chest3-1"));
		Assert.Equal("You found a chest!", Label("announcementLabel"));
		Assert.Equal(1, PlayerPrefs.GetInt("Fossil3"));
		// OpenChest2 opens the den panel, but no fact shows because chest 2 was not found.
		Run("send SimManager ShowFossilPanel", "send SimManager OpenChest2");
		Assert.True(On("denPanel") && !On("animalFactPanel"));
		// OpenChest3 shows Fact #4, so fact titles count from one above the chest number.
		Run("send SimManager OpenChest3");
		Assert.Equal("Fact #4", Label("animalFactPanelTitle"));
		Assert.StartsWith("Baby sharks", Label("animalFactLabel"));
		Run("send SimManager CloseFactPanel", "send SimManager ShowStatsPanel");
		Assert.False(On("animalFactPanel"));
		// The stats count one of eight chests, and sprite index 3 matches chest 3.
		Assert.Equal("1/8", Label("stats_bonesFoundLabel"));
		Assert.True(((UISprite[])Get(Scene.sim, "treasureChestSprites"))[3].enabled);
	}

	[Fact]
	public void Den_EnteringDiscoversIt_TheFamilyRestsThere_LeavingSwapsThePanels_AndDeathRespawnsThere()
	{
		Bond();
		// Entering the den discovers it: the panels swap, the map icon changes and DenFound is
		// saved.
		Run("send player OnTriggerEnter den");
		Assert.True(On("denActions") && !On("outsideActions"));
		Assert.Equal("Pride Rock Discovered!", Label("announcementLabel"));
		Assert.Equal("houseIcon", ((UISprite)Get(Scene.sim, "denMapIcon")).spriteName);
		Assert.Equal(1, PlayerPrefs.GetInt("DenFound"));
		// Given 30 s, the bonded mate rests within 1.1 units of the den center.
		Run("wait 30");
		Assert.True(Vector3.Distance(Scene.denCenter, Host.Find("mate0").transform.position) < 1.1f);

		Run("send player OnTriggerExit den");
		// Leaving swaps the panels back and the mate follows again. A 1000 damage death then
		// respawns the shark at the den, because it has been found.
		Assert.True(On("outsideActions") && !On("denActions") && Mate("mate0").isFollowing);
		Run("send player HurtPlayer 1000", "wait 5");
		Assert.True(Vector3.Distance(Scene.denCenter, Player.position) < 0.5f);
	}

	[Fact]
	public void Mate_FoundShowsTheBondButton_BondsAndTakesOrders_AndIsRestoredOnLoad()
	{
		// The bond button shows only while the player is inside the mate's trigger, and it hides
		// again once bonded.
		Run("send player OnTriggerEnter mate0Trigger");
		Assert.True(On("bondButton"));
		Run("send player OnTriggerExit mate0Trigger");
		Assert.False(On("bondButton"));
		Bond();
		Assert.False(On("bondButton"));
		Assert.Equal("You have been bonded!", Label("announcementLabel"));
		Assert.True(Mate("mate0").isBonded && Mate("mate0").isFollowing);
		Run("send SimManager SetMateSit");
		Assert.Equal("sit", Clip("mate0"));
		Run("send SimManager SetMateIdle");
		Assert.Equal("idle", Clip("mate0"));
		Assert.False(Mate("mate0").isFollowing);
		Run("send SimManager SetMateFollow");
		Assert.True(Mate("mate0").isFollowing);

		// Restarting without clearing prefs checks that the bond with mate0 was saved.
		Scene.Start(1);
		Assert.True(Mate("mate0").isBonded && Mate("mate0").isFollowing && !Mate("mate1").isBonded);
	}

	[Fact]
	public void Pups_BredOneThenTwo_TakeOrders_CountAsEggs_AndAreRestoredOnLoad()
	{
		Run("send SimManager BreedPup1", "send SimManager ShowStatsPanel");
		Assert.Equal("You had a shark pup!", Label("announcementLabel"));
		Assert.False(On("pup1AvailablePanel"));
		// Each bred pup adds one to the eggs eaten count, giving 2 and then 3.
		Assert.Equal("2", Label("stats_eggsEatenLabel"));
		Run("send SimManager BreedPup2", "send SimManager ShowStatsPanel");
		Assert.Equal("3", Label("stats_eggsEatenLabel"));
		Assert.True(Host.Find("pup2-1").GetComponent<MateFollowBehavior>().goHome);

		// The two pups take separate orders, so each pup's state changes only through its own
		// commands.
		Run("send SimManager SetPup1Sit", "send SimManager SetPup2Follow");
		Assert.Equal("sit", Clip("pup1-1"));
		Assert.True(Mate("pup2-1").isFollowing);
		Run("send SimManager SetPup2Idle", "send SimManager SetPup1Follow");
		Assert.True(Mate("pup1-1").isFollowing && !Mate("pup2-1").isFollowing);

		// A restart brings back both pups from saved progress.
		Scene.Start(1);
		Assert.NotNull(Host.Find("pup1-1"));
		Assert.NotNull(Host.Find("pup2-1"));
	}

	[Fact]
	public void Treats_AKillEarnsOne_FeedingSpendsIt_AndTheFirstOfTheFamilyThereEatsIt()
	{
		// Mate1 is bonded first and given 8 s, and then mate0 is bonded, so two family members can
		// reach the treat.
		Run("send player OnTriggerEnter mate1Trigger", "send SimManager MakeBond", "wait 8");
		Bond();
		GameObject fighter = Spawn("fighterSpawner0")[0];
		while (fighter.activeSelf) Run("send player BiteEnemy " + fighter.name);
		UILabel[] counts = (UILabel[])Get(Scene.sim, "treatCountLabels");
		// Finds which treat type the kill gave by the one label reading 1x.
		int treat = Array.FindIndex(counts, l => l.text == "1x");

		// Feed commands count from 1 while labels count from 0, so for index 0 the command is
		// FeedTreat1 and the spawned treat is named treat0-1.
		Run("send SimManager FeedTreat" + (treat + 1));
		Assert.Equal("0x", counts[treat].text);
		Assert.NotNull(Host.Find("treat" + treat + "-1"));
		// Within 10 s a family member has eaten the treat, and no one is still eating.
		Run("wait 10");
		Assert.Null(Host.Find("treat" + treat + "-1"));
		Assert.False((bool)Get(Mate("mate0"), "isEatingTreat") || (bool)Get(Mate("mate1"), "isEatingTreat"));
	}

	[Fact]
	public void Pack_HowlsLovesAndSleeps_TheTimeOfDaySwapsBehindTheFlash_AndEveryoneWakes()
	{
		Bond();
		// A howl plays the mate's howl and the player's roar, and it starts the family howl
		// cooldown.
		Run("send SimManager PackHowl");
		Assert.Equal("howl", Clip("mate0"));
		Assert.Equal("roar", Clip("player"));
		Assert.True(Fill("familyHowlCooldownSprite") > 0f);
		Run("wait 1", "send SimManager PackLove");
		Assert.Equal("love", Clip("mate0"));

		Run("wait 1", "send SimManager PackSleep");
		// Sleep hides the GUI while everyone sleeps. By 1.5 s the flash is almost opaque, and by 2
		// s the time of day has flipped and the GUI is back.
		Assert.False(Scene.gui.gameObject.activeSelf);
		Assert.Equal("sleep", Clip("player"));
		Assert.Equal("sleep", Clip("mate0"));
		Run("wait 1.5");
		Assert.True(((TweenAlpha)Get(Scene.sim, "flashSpriteTween")).alpha > 0.9f);
		Run("wait 0.5");
		Assert.False(Scene.sim.isDaytime);
		Assert.True(Scene.gui.gameObject.activeSelf);
		// About 2 s later the player sits and the mate is no longer asleep.
		Run("wait 2.1");
		Assert.Equal("sit", Clip("player"));
		Assert.NotEqual("sleep", Clip("mate0"));
	}

	[Fact]
	public void DayAndNight_SwapEveryThreeHundredSeconds()
	{
		// It is still day at 299 s and night by 315 s, with the point light on instead of the
		// directional light and a dim blue ambient. Another 300 s bring day back.
		Run("wait 299");
		Assert.True(Scene.sim.isDaytime);
		Run("wait 16");
		Assert.False(Scene.sim.isDaytime);
		Assert.True(((Light)Get(Scene.sim, "gamePointLight")).enabled && !((Light)Get(Scene.sim, "gameDirLight")).enabled);
		Assert.True(RenderSettings.ambientLight.b < 0.3f);
		Run("wait 300");
		Assert.True(Scene.sim.isDaytime && !((Light)Get(Scene.sim, "gamePointLight")).enabled);
	}

	[Fact]
	public void Panels_HudStatsMapInfoSettingsAndColours()
	{
		Run("send SimManager ToggleHUDPanel");
		Assert.True(On("hudPanel") && On("statsPanel"));
		// A player at x 250 puts the map icon at 87.5.
		Player.position = new Vector3(250f, -5f, 0f);
		Run("send SimManager ShowMapPanel", "wait 0.1");
		Assert.True(On("mapPanel") && !On("statsPanel"));
		Assert.Equal(87.5f, ((Transform)Get(Scene.sim, "map_PlayerIconTransform")).localPosition.x, 1);

		Run("send SimManager ShowInfoPanel", "send SimManager ShowControlsPanel");
		Assert.True(On("info_controlsPanel") && !On("info_survivalPanel") && !On("mapPanel"));
		// One Next from the first entry shows BARRACUDA, and two Last steps from there show TUNA.
		Run("send SimManager ShowDinoInfoPanel", "send SimManager NextDinosaurInfo");
		Assert.Equal("BARRACUDA", Label("info_DinoNameLabel"));
		Run("send SimManager LastDinosaurInfo", "send SimManager LastDinosaurInfo");
		Assert.Equal("TUNA", Label("info_DinoNameLabel"));

		// One VolumeDown from full leaves 0.9, and the tenth volume sprite changes to Slot 2.
		Run("send SimManager ShowSettingsPanel", "send SimManager VolumeDown");
		Assert.Equal(0.9f, AudioListener.volume, 3);
		Assert.Equal("Slot 2", ((UISprite[])Get(Scene.sim, "volumeSprites"))[9].spriteName);
		Run("send SimManager SetDualJoysticks");
		Assert.Equal(1, PlayerPrefs.GetInt("ControlSettings"));

		// SetColor4 saves colorIndex 3. The first colour is unlocked and labelled Color 1, while
		// the third is locked and labelled LVL 3.
		Run("send SimManager ShowColorsPanel", "send SimManager SetColor4");
		Assert.Equal("Color 1", ((UILabel)Host.Find("colorLabel0").GetComponent<UILabel>()).text);
		Assert.Equal("LVL 3", Host.Find("colorLabel2").GetComponent<UILabel>().text);
		Assert.True(Host.Find("colorLock2").activeSelf && !Host.Find("colorLock0").activeSelf);
		Assert.Equal(3, PlayerPrefs.GetInt("colorIndex"));
		Run("send SimManager ToggleHUDPanel");
		Assert.False(On("hudPanel") || On("altAnimalColorsPanel"));
	}

	[Fact]
	public void ResetData_PromptsCancelsThenResetsEverything()
	{
		PlayerPrefs.SetInt("curLevel", 3);
		Scene.Start(1);
		Bond();
		// Cancel closes the prompt, while confirming clears the saved keys, resets the stats,
		// unbonds the mate and respawns the shark at spawnPoint.
		Run("send SimManager PromptForReset");
		Assert.True(On("resetPromptPanel"));
		Run("send SimManager CancelReset");
		Assert.False(On("resetPromptPanel"));
		Run("send SimManager PromptForReset", "send SimManager ResetData", "wait 5");
		Assert.False(PlayerPrefs.HasKey("curLevel") || PlayerPrefs.HasKey("HasMate"));
		Assert.Equal("1", Label("stats_levelLabel"));
		Assert.Equal("100/100", Label("stats_healthLabel"));
		Assert.False(Mate("mate0").isBonded);
		Assert.True(Vector3.Distance(Scene.spawnPoint, Player.position) < 0.5f);
	}

	[Fact]
	public void Links_OpenTheirPagesAndTheRatingPrompt()
	{
		Run("send SimManager VisitFacebook", "send SimManager VisitTwitter", "send SimManager MoreGames", "send SimManager RateThisGame", "send SimManager VisitGame1", "send SimManager VisitGame2");
		// Each of the six commands prints one different line for opening a page or the rating
		// prompt, and Distinct makes a repeated line count only once.
		Assert.Equal(6, printed.Where(line => line.StartsWith("Application.OpenURL") || line.StartsWith("UniRate")).Distinct().Count());
	}

	[Fact]
	public void Escape_QuitsTheGame()
	{
		// Escape sets Host.quit and prints the quit call.
		Run("key Escape");
		Assert.True(Host.quit);
		Assert.Contains("Application.Quit", printed);
	}

	[Fact]
	public void Scenery_SpinsAndScrolls()
	{
		float angle = Host.Find("coral").transform.eulerAngles.y;
		Vector2 offset = Host.Find("seaSurface").GetComponent<Renderer>().material.mainTextureOffset;
		Run("wait 1");
		// Each second the coral turns 50 degrees and the sea surface texture offset drops 0.05 in
		// y.
		Assert.Equal(50f, Host.Find("coral").transform.eulerAngles.y - angle, 1);
		Assert.Equal(offset.y - 0.05f, Host.Find("seaSurface").GetComponent<Renderer>().material.mainTextureOffset.y, 3);
	}
}
