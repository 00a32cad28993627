// The engine's part for the example and the tests: the game's scene built in code as a saved scene
// would hold it, every serialized field filled, with blank placeholders for art, sound and textures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Public and non-public instance fields, so the private serialized fields of the game's
	/// scripts can be read and set.
	/// </summary>
	const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Panels and buttons that the saved scene holds switched off.
	static readonly HashSet<string> hiddenPanels = new HashSet<string> {
		"drinkButton", "targetPanel", "hudPanel", "statsPanel", "mapPanel", "infoPanel", "info_dinoInfoPanel",
		"info_controlsPanel", "resetPromptPanel", "settingsPanel", "denActions", "denPanel", "bondButton",
		"altAnimalColorsPanel", "animalFactPanel" };

	/// <summary>
	/// Shared by the player, its spawn enabler and SimManager's playerSpawnPoint, so all three
	/// start at the same place.
	/// </summary>
	public static readonly Vector3 spawnPoint = new Vector3(0f, -5f, 0f);
	/// <summary>
	/// Start also uses this point: a player within 1 unit of it is sent the den's trigger.
	/// </summary>
	public static readonly Vector3 denCenter = new Vector3(80f, -10f, 0f);

	/// <summary>
	/// Set by Start and read by Commands. Each is null until Start has run.
	/// </summary>
	public static PlayerController player;
	public static SimManager sim;
	public static Transform gui;

	/// <summary>
	/// Builds the scene, lets the first frame run, puts the player in the water it starts in (and in
	/// the den when restored there), and lets the pools and chests fill.
	/// </summary>
	public static void Start(int seed)
	{
		Host.Reset(seed);
		Camera.main = Make("camera", null).AddComponent<Camera>();
		gui = Make("allGUIObjects", null).transform;
		// The player is built first because BuildSimManager hands it to sim.curPlayer. Both
		// builders hang their GUI widgets under gui.
		BuildPlayer(gui);
		BuildSimManager(gui);

		// A trigger tagged Water, which Start finds by name and sends to the player below.
		Make("water", null, "Water").AddComponent<Collider>().isTrigger = true;
		Make("egg", null, "Untagged", new Vector3(5f, -20f, 5f));
		Make("seagull", null, "Untagged", new Vector3(0f, 2f, 10f));
		GameObject coral = Make("coral", null, "Untagged", new Vector3(3f, -20f, 3f));
		Set(coral.AddComponent<RotateConstantly>(), "rotationSpeed", 1f);
		GameObject surface = Make("seaSurface", null);
		surface.AddComponent<Renderer>().material = new Material { name = "waves" };
		RunTexture waves = surface.AddComponent<RunTexture>();
		waves.offsetSpeed = 0.001f;
		waves.offsetSpeedX = 0.0005f;

		Host.Step(Host.frameTime);
		// The trigger entry is sent as a message whose argument is the water GameObject, the same
		// way the send command hands over an object.
		player.gameObject.SendMessage("OnTriggerEnter", Host.Find("water"));
		// a player restored to the den starts inside its trigger
		if (Vector3.Distance(player.transform.position, denCenter) < 1f)
			player.gameObject.SendMessage("OnTriggerEnter", Host.Find("den"));
		Host.Step(1f);
	}

	static void BuildPlayer(Transform gui)
	{
		GameObject go = Make("player", null, "Player", spawnPoint);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = 10f;
		body.drag = 1f;
		body.angularDrag = 2f;
		body.useGravity = false;
		go.AddComponent<Collider>();
		go.AddComponent<AudioSource>();
		Animation animation = go.AddComponent<Animation>();
		player = go.AddComponent<PlayerController>();

		player.camTarget = Make("camTarget", go.transform).transform;
		player.speedJoystick = Make("speedJoystick", gui).AddComponent<UIJoystick>();
		player.turnJoystick = Make("turnJoystick", gui).AddComponent<UIJoystick>();
		player.fullJoystick = Make("fullJoystick", gui).AddComponent<UIJoystick>();
		SphereCollider mouth = Trigger("mouth", go.transform, new Vector3(0f, 0f, 2f));
		Set(player, "mouthCollider", mouth);
		Set(player, "swipeCollider", Trigger("swipe", go.transform, new Vector3(0f, 0f, 1.5f)));
		Set(player, "roarCollider", Trigger("roar", go.transform, Vector3.zero));
		// The treat position is a child of the mouth, placed at the mouth's own world position.
		Set(player, "mouthTreatPosition", Make("mouthTreatPosition", mouth.transform, "Untagged", mouth.transform.position).transform);
		// A child trigger of the player at spawnPoint, tagged SpawnEnabler.
		Make("spawnEnabler", go.transform, "SpawnEnabler", spawnPoint).AddComponent<Collider>().isTrigger = true;
		Set(player, "animationBody", animation);
		Set(player, "idleClipNames", new[] { "idle", "idle2" });
		Set(player, "runClipSpeed", 1.5f);
		// Fill runs last and fills only empty fields, so everything set above is kept.
		Fill(player, gui);
	}

	static void BuildSimManager(Transform gui)
	{
		GameObject go = Make("SimManager", null);
		sim = go.AddComponent<SimManager>();
		// Requires BuildPlayer to have run, or curPlayer would be null.
		sim.curPlayer = player;
		Set(sim, "allGUIObjects", gui.gameObject);

		foreach (string label in new[] { "announcementLabel", "experienceGainLabel" })
		{
			UILabel widget = (UILabel)Widget(label, typeof(UILabel), gui);
			// Each label fades from 1 to 0 over 2 s and has a rise of 50 units over 2 s. Both
			// tweens start switched off.
			Tween(widget.gameObject.AddComponent<TweenAlpha>(), 1f, 0f, 2f);
			TweenPosition rise = widget.gameObject.AddComponent<TweenPosition>();
			rise.enabled = false;
			rise.duration = 2f;
			rise.to = new Vector3(0f, 50f, 0f);
			Set(sim, label, widget);
		}
		// the screen's flash stays out of the GUI that a pack sleep hides
		Set(sim, "flashSpriteTween", Tween(Make("flashSprite", null).AddComponent<TweenAlpha>(), 0f, 1f, 0.5f));
		// The damage flash goes from 0 to 0.5 alpha in 0.2 s, and the screen flash from 0 to 1 in
		// 0.5 s. Neither is under gui.
		Set(sim, "damageSpriteTween", Tween(Make("damageSprite", null).AddComponent<TweenAlpha>(), 0f, 0.5f, 0.2f));
		Set(sim, "animalFactPanelTweenScale", Widget("animalFactPanelTweenScale", typeof(TweenScale), gui));

		Set(sim, "dinosaurInformationArray", new[] {
			new SimManager.DinoInfo { dinoName = "Orca", dinoPicName = "orcaInfo", aggressionAmount = 0.8f, healthAmount = 0.9f, attackAmount = 0.8f, speedAmount = 0.7f },
			new SimManager.DinoInfo { dinoName = "Barracuda", dinoPicName = "barracudaInfo", aggressionAmount = 0.6f, healthAmount = 0.4f, attackAmount = 0.5f, speedAmount = 0.9f },
			new SimManager.DinoInfo { dinoName = "Tuna", dinoPicName = "tunaInfo", aggressionAmount = 0.1f, healthAmount = 0.3f, attackAmount = 0.1f, speedAmount = 0.6f } });
		Set(sim, "dualJoysticks", new[] { Make("dualJoystick0", gui), Make("dualJoystick1", gui) });
		// Ten volume sprites, named volumeSprite0 to volumeSprite9.
		Set(sim, "volumeSprites", Widgets<UISprite>("volumeSprite", 10, gui));
		Set(sim, "treasureChestSprites", Widgets<UISprite>("treasureChestSprite", 8, gui));
		// The chest sprites start switched off, so Show lists each one with (off) after its name.
		foreach (UISprite chest in (UISprite[])Get(sim, "treasureChestSprites")) chest.enabled = false;
		Set(sim, "treatCountLabels", Widgets<UILabel>("treatCountLabel", 3, gui));
		// Widget gives each SkillButton the cooldownSprite that Show reads.
		Set(sim, "treatCooldownSprite", Widgets<SkillButton>("treatCooldownSprite", 3, gui));
		Set(sim, "damageTexts", Widgets<HUDText>("damageText", 3, gui));
		Set(sim, "playerSpawnPoint", Make("playerSpawnPoint", null, "Untagged", spawnPoint).transform);
		Set(sim, "denCenterTransform", Make("denCenter", null, "Untagged", denCenter).transform);
		// Start finds this trigger by its name, den.
		Make("den", null, "Den", denCenter).AddComponent<Collider>().isTrigger = true;

		SimManager.UnlockableItem[] colors = new SimManager.UnlockableItem[8];
		// One unlock level per colour, in order, so this array must hold 8 entries like colors.
		int[] colorLevels = { 1, 1, 3, 5, 8, 12, 16, 20 };
		for (int i = 0; i < colors.Length; i++)
			colors[i] = new SimManager.UnlockableItem { name = "Color " + (i + 1), lockedUntilLevel = colorLevels[i],
				lockPanel = Make("colorLock" + i, gui), itemLabel = (UILabel)Widget("colorLabel" + i, typeof(UILabel), gui) };
		Set(sim, "colorUnlockables", colors);
		// Eight blank textures, named sharkColor1 to sharkColor8.
		Set(sim, "altAnimalColors", Enumerable.Range(1, 8).Select(i => new Texture { name = "sharkColor" + i }).ToArray());
		Set(sim, "daytime_fogColor", new Color(0.2f, 0.5f, 0.7f));
		Set(sim, "daytime_AmbientLightColor", new Color(0.6f, 0.7f, 0.8f));
		Set(sim, "daytime_BackgroundColor", new Color(0.3f, 0.6f, 0.8f));
		Set(sim, "nighttime_fogColor", new Color(0.02f, 0.05f, 0.15f));
		Set(sim, "nighttime_AmbientLightColor", new Color(0.1f, 0.1f, 0.2f));
		Set(sim, "nighttime_BackgroundColor", new Color(0.01f, 0.02f, 0.08f));

		// the pools: saved inactive, copied by SimManager at start
		Set(sim, "enemyDinosaurList", new[] {
			Pool(Enemy("orca", "Orca", EnemyBehaviorController.EnemyType.fighter, 0, "Enemy", 20, 5, 300), 4, 1, 2),
			Pool(Enemy("barracuda", "Barracuda", EnemyBehaviorController.EnemyType.fighter, 1, "Enemy", 8, 3, 150), 4, 1, 2) });
		// Each enemyIndex is the entry's position in its own pool list. The fish and diver lists
		// hold one entry each, so both use 0, as the orca uses 0 and the barracuda 1 among the
		// fighters.
		Set(sim, "snackFishList", new[] { Pool(Enemy("tuna", "Tuna", EnemyBehaviorController.EnemyType.fish, 0, "Snack", 4, 1, 50), 12, 1, 1) });
		Set(sim, "snackHumanList", new[] { Pool(Enemy("diver", "Diver", EnemyBehaviorController.EnemyType.person, 0, "Snack", 4, 1, 50), 6, 1, 1) });

		// spawners wait under holders that SimManager switches on once the pools are full
		GameObject fishHolder = Make("fishSpawnPointHolder", null), enemyHolder = Make("enemySpawnPointHolder", null), humanHolder = Make("humanSpawnPointHolder", null);
		// The holders are switched off before their spawners are made, so no spawner under them is
		// active until a holder is turned on.
		foreach (GameObject holder in new[] { fishHolder, enemyHolder, humanHolder }) holder.SetActive(false);
		Set(sim, "fishSpawnPointHolder", fishHolder);
		Set(sim, "enemySpawnPointHolder", enemyHolder);
		Set(sim, "humanSpawnPointHolder", humanHolder);
		Spawner("fishSpawner0", fishHolder, ProximityEnemySpawner.SpawnerType.fish, new Vector3(10f, -5f, -10f), 10);
		Spawner("fishSpawner1", fishHolder, ProximityEnemySpawner.SpawnerType.fish, new Vector3(-30f, -8f, -40f), 10);
		Spawner("personSpawner0", humanHolder, ProximityEnemySpawner.SpawnerType.person, new Vector3(0f, 0f, 60f), 6);
		// Only the two fighter spawners are listed. The fish and person spawners exist here only
		// as children of their holders.
		Set(sim, "enemySpawnPoints", new[] {
			Spawner("fighterSpawner0", enemyHolder, ProximityEnemySpawner.SpawnerType.fighter, new Vector3(20f, -5f, 20f), 10),
			Spawner("fighterSpawner1", enemyHolder, ProximityEnemySpawner.SpawnerType.fighter, new Vector3(-60f, -5f, 40f), 10) });

		// Eight chests, indexes 0 to 7.
		Set(sim, "fossilPrefabs", Enumerable.Range(0, 8).Select(i => Fossil(i)).ToArray());
		// Spawn point i is at (-70 + 20i, -30, 50 - 15i), so point 0 is at (-70, -30, 50) and
		// point 7 at (70, -30, -55).
		Set(sim, "fossilSpawnPoints", Enumerable.Range(0, 8).Select(i => Make("fossilSpawnPoint" + i, null, "Untagged", new Vector3(-70f + 20f * i, -30f, 50f - 15f * i)).transform).ToArray());
		Set(sim, "treatPrefabs", Enumerable.Range(0, 3).Select(i => Host.Prefab(Make("treat" + i, null))).ToArray());
		GameObject sparkle = Make("breedParticles", null);
		sparkle.AddComponent<ParticleSystem>();
		Set(sim, "breedParticles", Host.Prefab(sparkle));
		// The two mates stay in the scene with their Mate triggers. The pups are built without a
		// trigger and turned into prefabs.
		Set(sim, "mateAnimals", new[] { Mate("mate0", 0, true), Mate("mate1", 1, true) });
		Set(sim, "pup1Prefab", Host.Prefab(Mate("pup1", 0, false)));
		Set(sim, "pup2Prefab", Host.Prefab(Mate("pup2", 0, false)));

		Fill(sim, gui);
	}

	static SimManager.Dinosaurs Pool(GameObject prefab, int amountToPool, int minToSpawn, int maxToSpawn)
	{
		return new SimManager.Dinosaurs { dinoPrefab = prefab, amountToPool = amountToPool, minToSpawn = minToSpawn, maxToSpawn = maxToSpawn };
	}

	/// <summary>
	/// Switched off before any component is added, the state a pool keeps its prefab in.
	/// </summary>
	static GameObject Enemy(string name, string enemyName, EnemyBehaviorController.EnemyType type, int index, string tag, int health, int attack, int experience)
	{
		GameObject go = Make(name, null, tag);
		go.SetActive(false);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.drag = 1f;
		go.AddComponent<Collider>().isTrigger = true;
		EnemyBehaviorController controller = go.AddComponent<EnemyBehaviorController>();
		controller.myEnemyType = type;
		controller.enemyIndex = index;
		go.AddComponent<EnemyIdleBehavior>();
		EnemyAggressiveScript fighting = go.AddComponent<EnemyAggressiveScript>();
		fighting.enemyName = enemyName;
		// The base stats are private, so they are set through reflection. EnemyAggressiveScript
		// scales them per level: at level 3, the orca's 20 health becomes ceil(20 × 1.4) = 28 and
		// its 300 experience becomes ceil(300 × 2) = 600.
		Set(fighting, "baseHealth", health);
		Set(fighting, "baseAttack", attack);
		Set(fighting, "baseExperience", experience);
		return Host.Prefab(go);
	}

	static ProximityEnemySpawner Spawner(string name, GameObject holder, ProximityEnemySpawner.SpawnerType type, Vector3 position, int maxToSpawn)
	{
		// Make places the spawner in world space, even though it sits under the holder.
		GameObject go = Make(name, holder.transform, "Untagged", position);
		go.AddComponent<Collider>().isTrigger = true;
		ProximityEnemySpawner spawner = go.AddComponent<ProximityEnemySpawner>();
		Set(spawner, "mySpawnType", type);
		Set(spawner, "maxFishToSpawn", maxToSpawn);
		return spawner;
	}

	static GameObject Fossil(int index)
	{
		// Tagged Fossil and numbered like the chest sprites, 0 to 7.
		GameObject go = Make("chest" + index, null, "Fossil");
		go.AddComponent<Collider>().isTrigger = true;
		go.AddComponent<CollectableFossil>().index = index;
		return Host.Prefab(go);
	}

	// a mate, with the child trigger tagged Mate that the player touches, or a pup prefab without one
	static GameObject Mate(string name, int index, bool withTrigger)
	{
		GameObject go = Make(name, null);
		Animation animation = go.AddComponent<Animation>();
		MateBehaviorController controller = go.AddComponent<MateBehaviorController>();
		controller.mateIndex = index;
		Set(controller, "animationBody", animation);
		go.AddComponent<MateAggressiveScript>();
		go.AddComponent<MateFollowBehavior>();
		if (withTrigger) Make(name + "Trigger", go.transform, "Mate").AddComponent<Collider>().isTrigger = true;
		// Only the clip-name strings are empty here, so Fill just names the clips: idleClipName
		// becomes idle and sitClipName becomes sit. animationBody is already set, and the float
		// settings are never null.
		Fill(controller, null);
		return go;
	}

	static SphereCollider Trigger(string name, Transform parent, Vector3 offset)
	{
		// The sphere is placed at the parent's position plus offset, in world space. For the mouth
		// at spawnPoint that is (0, -5, 2).
		SphereCollider trigger = Make(name, parent, "Untagged", parent.position + offset).AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.enabled = false;
		return trigger;
	}

	static TweenAlpha Tween(TweenAlpha tween, float from, float to, float duration)
	{
		tween.enabled = false;
		tween.from = from;
		tween.to = to;
		// The widget starts at the from value, and the tween stays disabled until something
		// enables it.
		tween.alpha = from;
		tween.duration = duration;
		return tween;
	}

	/// <summary>
	/// Fills each serialized field still empty: a clip name from the field's name, a panel, a widget
	/// or engine component on an object of its own, or a blank asset.
	/// </summary>
	static void Fill(Component owner, Transform gui)
	{
		foreach (FieldInfo field in owner.GetType().GetFields(AllFields))
		{
			// Value-type fields are boxed and never null, so ints, floats and bools keep their
			// declared values. Only empty reference fields are filled.
			if (!field.IsDefined(typeof(SerializeField)) || field.GetValue(owner) != null) continue;
			Type type = field.FieldType;
			object value = null;
			// runClipName becomes run. Other strings stay null.
			if (type == typeof(string) && field.Name.EndsWith("ClipName"))
				value = field.Name.Substring(0, field.Name.Length - "ClipName".Length);
			else if (type == typeof(GameObject))
			{
				GameObject panel = Make(field.Name, gui);
				// Active unless its name is in hiddenPanels.
				panel.SetActive(!hiddenPanels.Contains(field.Name));
				value = panel;
			}
			else if (typeof(Component).IsAssignableFrom(type))
				value = Widget(field.Name, type, type.Namespace == "UnityEngine" ? owner.transform : gui);
			else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				// Any other engine object, such as a Material or a Texture, is built with its
				// parameterless constructor and named after the field.
				UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
				asset.name = field.Name;
				value = asset;
			}
			// Fields of any other type stay null.
			if (value != null) field.SetValue(owner, value);
		}
	}

	static Component Widget(string name, Type type, Transform parent)
	{
		// A new GameObject already has its Transform, so that Transform is returned rather than
		// added.
		Component widget = type == typeof(Transform) ? Make(name, parent).transform : Make(name, parent).AddComponent(type);
		// A skill button gets its cooldown sprite on the same object, and tweeners start disabled.
		// A HUD text gets the UIFollowTarget that Show and EnemyAggressiveScript read.
		if (widget is SkillButton) Set(widget, "cooldownSprite", widget.gameObject.AddComponent<UISprite>());
		if (widget is UITweener) ((UITweener)widget).enabled = false;
		if (widget is HUDText) widget.gameObject.AddComponent<UIFollowTarget>();
		return widget;
	}

	static T[] Widgets<T>(string name, int count, Transform parent) where T : Component
	{
		// Names run from name0 to name(count - 1), e.g. treatCountLabel0 to treatCountLabel2.
		return Enumerable.Range(0, count).Select(i => (T)Widget(name + i, typeof(T), parent)).ToArray();
	}

	static GameObject Make(string name, Transform parent, string tag = "Untagged", Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		// The parent is set first and the position after, so the position is in world space: a
		// child of the player made at spawnPoint stays at spawnPoint.
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	public static object Get(object target, string field)
	{
		// Public so Commands can read private fields for its report.
		return Field(target, field).GetValue(target);
	}

	static void Set(object target, string field, object value)
	{
		Field(target, field).SetValue(target, value);
	}

	static FieldInfo Field(object target, string name)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			// DeclaredOnly, together with the walk up BaseType, finds private fields declared on
			// base classes, which a plain lookup on the derived type misses.
			FieldInfo field = type.GetField(name, AllFields | BindingFlags.DeclaredOnly);
			if (field != null) return field;
		}
		// A misspelled or missing field fails at once, and the exception names the type and the
		// field.
		throw new MissingFieldException(target.GetType().Name, name);
	}
}
