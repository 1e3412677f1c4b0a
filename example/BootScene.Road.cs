// The road area of the start: the hub's road builder and both spawners get their data (build-out distance, spawn
// trigger, wave sets), and the level's map gets the road tiles and signs, the traffic, barricades and ramps, the AI
// cars of every wave type, the helicopter with its flight spline, the bosses, and the trigger that cleans up behind
// the player. Art is left out: every part is an empty object with the game's own components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using SplineKitPro;
using Echo;
using AiType = Echo.AiChaserSpawnerScript.AiType;

static partial class BootScene
{
	const float TileLength = 100f;

	static partial void AddRoadPrefabs()
	{
		Set(HubPrefab<RoadBuilder>("m_laneBuilderPrefab"), "m_BuildOutDistance", 300f);

		EndlessFodderSpawner fodder = HubPrefab<EndlessFodderSpawner>("m_fodderSpawnerPrefab");
		fodder.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		GameObject spawnPoint = new GameObject("SpawnPointTrigger");
		spawnPoint.transform.SetParent(fodder.transform);
		spawnPoint.AddComponent<BoxCollider>().isTrigger = true;
		Set(fodder, "m_SpawnPointTrigger", spawnPoint);

		HubPrefab<AiChaserSpawnerScript>("m_aiSpawnerPrefab").m_waveSets = new List<AiChaserSpawnerScript.WaveSet>
		{
			Waves(60f, 0, 5, Wave(AiType.Chaser, 2, 4), Wave(AiType.Buzzer, 1, 3), Wave(AiType.Copter, 1, 1)),
			Waves(90f, 6, 11, Wave(AiType.Dropper, 2, 4), Wave(AiType.Chaser2, 2, 4), Wave(AiType.Behemoth, 1, 2), Wave(AiType.BossCream, 1, 1)),
			Waves(120f, 12, 99, Wave(AiType.Random2, 2, 4), Wave(AiType.Buzzer2, 2, 4), Wave(AiType.Dropper2, 2, 4), Wave(AiType.Random, 2, 4),
				Wave(AiType.BossGhost, 1, 1), Wave(AiType.BossJet, 1, 1)),
		};

		// Road tiles, by the categories and names RoadBuilder asks for
		var City = RoadTileScript.TileType.City;
		var Tunnel = RoadTileScript.TileType.Tunnel;
		var Start = RoadTileScript.TileStage.Start;
		var Mid = RoadTileScript.TileStage.Mid;
		var End = RoadTileScript.TileStage.End;
		var Blocked = RoadTileScript.LaneRestriction.CenterBlocked;
		var Open = RoadTileScript.LaneRestriction.None;
		AddToMap(LevelMap, "RoadTiles", "City", Tile("City", City, RoadTileScript.TileStage.Open, Open));
		AddToMap(LevelMap, "TunnelTiles", "TunnelStart", Tile("TunnelStart", Tunnel, Start, Open));
		AddToMap(LevelMap, "TunnelTiles", "TunnelMid", Tile("TunnelMid", Tunnel, Mid, Open));
		AddToMap(LevelMap, "TunnelTiles", "TunnelEnd", Tile("TunnelEnd", Tunnel, End, Open));
		AddToMap(LevelMap, "TunnelMidBlocked", "TunnelStart", Tile("TunnelStartBlocked", Tunnel, Start, Blocked));
		AddToMap(LevelMap, "TunnelMidBlocked", "TunnelMid", Tile("TunnelMidBlocked", Tunnel, Mid, Blocked));
		AddToMap(LevelMap, "DividedRoad", "Start", Tile("DividedStart", City, Start, Blocked));
		AddToMap(LevelMap, "DividedRoad", "Mid", Tile("DividedMid", City, Mid, Blocked));
		AddToMap(LevelMap, "DividedRoad", "End", Tile("DividedEnd", City, End, Open));
		foreach (var stage in new[] { Start, Mid, End })
			AddToMap(LevelMap, "BridgeTiles", "Bridge" + stage, Tile("Bridge" + stage, RoadTileScript.TileType.Bridge, stage, Open));
		foreach (var stage in new[] { Start, Mid, End })
		{
			AddToMap(LevelMap, "HillTiles", stage.ToString(), Tile("Hills" + stage, RoadTileScript.TileType.Hills, stage, Open));
			AddToMap(LevelMap, "ForestTiles", stage.ToString(), Tile("Forest" + stage, RoadTileScript.TileType.Forest, stage, Open));
		}
		AddToMap(LevelMap, "HillTiles", "ToForest", Tile("HillsToForest", RoadTileScript.TileType.Forest, Mid, Open));
		AddToMap(LevelMap, "ForestTiles", "ToHills", Tile("ForestToHills", RoadTileScript.TileType.Hills, Mid, Open));

		GameObject sign = Prefab("MeterSign");
		GameObject signText = new GameObject("Text");
		signText.transform.SetParent(sign.transform);
		sign.AddComponent<MeterMarker>().m_textMesh = signText.AddComponent<TextMesh>();
		AddToMap(LevelMap, "Signs", "Meter", sign);

		// Traffic, barricades and ramps
		AddToMap(LevelMap, "Fodder Cars", "Sedan", Colorized(Body("Sedan", "Fodder", 20f, typeof(CarScript))));
		AddToMap(LevelMap, "Fodder Cars", "Van", Colorized(Body("Van", "Fodder", 30f, typeof(CarScript))));
		AddToMap(LevelMap, "Static Hazards", "Barricade", Body("Barricade", "StaticHazard", 40f, typeof(Animator)));
		AddToMap(LevelMap, "Special Fodder", "Ramp", Body("Ramp", "FodderRamp", 30f, typeof(CarScript)));
		GameObject coin = Prefab("Coin");
		coin.AddComponent<SphereCollider>().isTrigger = true;
		AddToMap(LevelMap, "Pickups", "Coin", coin);

		// the guns' muzzle flash
		GameObject muzzleFlash = Prefab("MuzzleFlash");
		muzzleFlash.AddComponent<ParticleSystem>();
		AddToMap(LevelMap, "ParticleFX", "MuzzleFlash", muzzleFlash);

		// AI cars of every wave type: tagged AiCar, steered by lane, their guns woken by the chase behaviour
		AddToMap(LevelMap, "AI Chasers", "Chaser", AiCar("Chaser", 40f, 0f));
		AddToMap(LevelMap, "AI Buzzers", "Buzzer", AiCar("Buzzer", 30f, 0.3f));
		AddToMap(LevelMap, "AI Droppers", "Dropper", AiCar("Dropper", 50f, 0f));
		AddToMap(LevelMap, "AI Chasers 2", "Chaser2", AiCar("Chaser2", 60f, 0f));
		AddToMap(LevelMap, "AI Buzzers 2", "Buzzer2", AiCar("Buzzer2", 45f, 0.3f));
		AddToMap(LevelMap, "AI Droppers 2", "Dropper2", AiCar("Dropper2", 75f, 0f));
		AddToMap(LevelMap, "AI Behemoths", "Behemoth", AiCar("Behemoth", 150f, 0f));

		// The helicopter flies its spline, which keeps pace with the player, and fires on the spline's commands
		GameObject heli = Body("EnemyHeli", "AiCar", 60f, typeof(SKSplineAnimator));
		heli.tag = "AiCar";
		heli.GetComponent<SKSplineAnimator>().Velocity = 15f;
		EnemyHeliBrain heliBrain = heli.AddComponent<EnemyHeliBrain>();
		foreach (string gun in new[] { "m_leftFireManager", "m_centerFireManager", "m_rightFireManager", "m_leftFodderFireManager", "m_rightFodderFireManager" })
			Set(heliBrain, gun, Gun(heli, gun));
		AddToMap(LevelMap, "AI Helicopters", "EnemyHeli", heli);
		AddToMap(LevelMap, "Enemy Heli Splines", "FlyBy", Spline("HeliFlyBy", true, new Vector3(-8f, 8f, -20f), new Vector3(0f, 8f, 40f), new Vector3(8f, 8f, 60f), new Vector3(0f, 12f, 120f),
			null, "Shoot", "ShootFodderLeft", "SplineAnimatorFinish"));

		AddToMap(LevelMap, "Bosses", "BossCream", BossCream());
		AddToMap(LevelMap, "Bosses", "BossGhost", BossGhost());
		AddToMap(LevelMap, "Bosses", "BossJet", BossJet());

		// Follows the player and hands on what the player has passed
		GameObject rear = Prefab("Player Rear Cleanup Trigger");
		rear.tag = "PlayerRearCleanupTrigger";
		rear.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider rearBox = rear.AddComponent<BoxCollider>();
		rearBox.isTrigger = true;
		rearBox.size = new Vector3(30f, 10f, 1f);
		rear.AddComponent<PlayerRearCleanupTrigger>();
		AddToMap(LevelMap, "Startup", "Player Rear Cleanup Trigger", rear);
	}

	public static T HubPrefab<T>(string field) where T : Component
	{
		return ((GameObject)typeof(EchoServiceLocator).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Hub)).GetComponent<T>();
	}

	static AiChaserSpawnerScript.WaveSet Waves(float time, int expMin, int expMax, params AiChaserSpawnerScript.WaveDef[] defs)
	{
		return new AiChaserSpawnerScript.WaveSet { m_time = time, m_expMin = expMin, m_expMax = expMax, m_waveDefs = new List<AiChaserSpawnerScript.WaveDef>(defs) };
	}

	static AiChaserSpawnerScript.WaveDef Wave(AiType type, int min, int max)
	{
		return new AiChaserSpawnerScript.WaveDef { m_type = type, m_min = min, m_max = max };
	}

	/// <summary>A tile: its kind, the marker at its far end where the next tile goes, and the RoadExtents trigger over its length.</summary>
	static GameObject Tile(string name, RoadTileScript.TileType type, RoadTileScript.TileStage stage, RoadTileScript.LaneRestriction lanes)
	{
		GameObject tile = Prefab(name);
		RoadTileScript script = tile.AddComponent<RoadTileScript>();
		Set(script, "m_tileType", type);
		Set(script, "m_tileStage", stage);
		Set(script, "m_laneRestriction", lanes);
		GameObject end = new GameObject("End");
		end.transform.SetParent(tile.transform);
		end.transform.localPosition = new Vector3(0f, 0f, TileLength);
		end.AddComponent<TileEndLocScript>();
		GameObject extents = new GameObject("Extents");
		extents.tag = "RoadExtents";
		extents.transform.SetParent(tile.transform);
		BoxCollider box = extents.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 1f, TileLength * 0.5f);
		box.size = new Vector3(16f, 2f, TileLength);
		return tile;
	}

	/// <summary>A car-sized body on a layer (and the tag of the same name where the game has one), with health and the given component.</summary>
	public static GameObject Body(string name, string layer, float health, Type component)
	{
		GameObject go = Prefab(name);
		if (layer == "Fodder" || layer == "AiCar")
			go.tag = layer;
		go.layer = LayerMask.NameToLayer(layer);
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.isKinematic = layer != "AiCar";
		rb.useGravity = false;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0.75f, 0f);
		box.size = new Vector3(2f, 1.5f, 4.5f);
		if (health > 0f)
		{
			Set(go.AddComponent<HealthComp>(), "m_health", health);
			ScoreData score = go.AddComponent<ScoreData>();
			Set(score, "m_onDestoryPoints", (int)health);
			Set(score, "m_onDestoryExp", (int)health / 10);
		}
		go.AddComponent(component);
		return go;
	}

	/// <summary>A traffic car's paint: a renderer and the three colours ColorizeFodder picks from.</summary>
	static GameObject Colorized(GameObject car)
	{
		car.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		ColorizeFodder paint = car.AddComponent<ColorizeFodder>();
		paint.myCarScript = car.GetComponent<CarScript>();
		paint.myColors = new[] { Color.red, Color.blue, Color.yellow };
		return car;
	}

	/// <summary>A burst gun: a launcher child firing "bullet01", with its BurstFireManager on that child, or on the owner for
	/// an AI car, whose chase behaviour wakes the guns on its own object (spline commands such as "Shoot" reach every
	/// component of the object they fly).</summary>
	public static BurstFireManager Gun(GameObject owner, string name, bool onMount = true)
	{
		GameObject mount = new GameObject(name);
		mount.transform.SetParent(owner.transform);
		GameObject fireLoc = new GameObject("FireLoc");
		fireLoc.transform.SetParent(mount.transform);
		fireLoc.transform.localPosition = new Vector3(0f, 1f, 2.5f);
		WeaponLauncher launcher = mount.AddComponent<WeaponLauncher>();
		Set(launcher, "m_fireLoc", fireLoc.transform);
		Set(launcher, "m_muzzleFlash", "MuzzleFlash");
		BurstFireManager gun = (onMount ? mount : owner).AddComponent<BurstFireManager>();
		gun.ProjectilesPerBurst = 3;
		gun.m_managedShots.Add(new ManagedShot { m_launcher = launcher, m_projectileType = "bullet01" });
		return gun;
	}

	static GameObject AiCar(string name, float health, float buzziness)
	{
		GameObject car = Body(name, "AiCar", health, typeof(CarScript));
		car.AddComponent<CarVisualDynScript>();
		car.AddComponent<AiNavBrain>().m_buzziness = buzziness;
		car.AddComponent<AiChaseBehavior>();
		Gun(car, "FrontGun", false).AutoFire = true;
		return car;
	}

	/// <summary>A spline of nodes (local positions) whose commands call the named methods on the object that flies it;
	/// a follow spline keeps pace with the player by itself.</summary>
	static GameObject Spline(string name, bool follow, Vector3 a, Vector3 b, Vector3 c, Vector3 d, params string[] commands)
	{
		GameObject spline = Prefab(name);
		spline.AddComponent<SKSpline>();
		if (follow)
			spline.AddComponent<SplineMover>();
		Vector3[] points = { a, b, c, d };
		for (int i = 0; i < points.Length; i++)
		{
			GameObject node = new GameObject("Node" + i);
			node.transform.SetParent(spline.transform);
			node.transform.localPosition = points[i];
			SKNode skNode = node.AddComponent<SKNode>();
			if (commands[i] != null)
				skNode.Commands.Add(new SKCmd { Function = commands[i] });
		}
		return spline;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	static GameObject BossCream()
	{
		GameObject boss = Body("BossCream", "AiCar", 1000f, typeof(Animator));
		Set(boss.GetComponent<HealthComp>(), "m_onHealthChangeSignal", "BossHealthChange");
		boss.AddComponent<CarScript>();
		boss.AddComponent<Propulsion>();
		boss.AddComponent<BossCreamAiNavBrain>();
		boss.AddComponent<BossDesignator>();
		boss.AddComponent<BossScript>();
		BossCreamAiBrain brain = boss.AddComponent<BossCreamAiBrain>();
		// The model, found by name by the targeting mode, holds the turning tank body with the weapon mounts, each with
		// the view the targeting camera blends to.
		GameObject tankBody = Child(Child(boss, "BossCream_AI"), "TankBody");
		string[] guns = { "m_rocketFireManager01", "m_rocketFireManager02", "m_rocketFireManager03", "m_leftFireManager", "m_rightFireManager" };
		for (int i = 0; i < guns.Length; i++)
		{
			BurstFireManager gun = Gun(tankBody, guns[i]);
			gun.transform.localPosition = new Vector3(i - 2f, 1.5f, 0f);
			GameObject view = Child(gun.gameObject, "TATView");
			view.transform.localPosition = new Vector3(0f, 2f, -5f);
			Set(gun.GetComponent<WeaponLauncher>(), "m_tatViewLoc", view.transform);
			Set(brain, guns[i], gun);
		}
		Set(brain, "m_shield", Child(boss, "Shield"));
		Set(brain, "m_tankBody", tankBody);
		Set(brain, "m_coneStartLoc", Child(boss, "ConeStart"));
		Set(brain, "m_shockwavePrefab", Holder.transform.Find("Shockwave").gameObject);

		// The clips: the landing (its events start the fight), the top spin that turns the tank body a full turn from
		// facing backward (180) through forward (0, halfway) at the speed "TopSpinSpeed" gives, and the doors'.
		Animator animator = boss.GetComponent<Animator>();
		animator.clips.Add(Clip("BossLand", "Base Layer", 2f, false, null, "BossLand", 1f, "BossLandComplete", 2f));
		AnimatorStateClip spin = Clip("TopSpin", "TopSpin", 2f, true, null, "OnFaceForwardComplete", 1f, "OnFaceBackwardComplete", 2f);
		spin.speedParameter = "TopSpinSpeed";
		spin.rotatePath = "BossCream_AI/TankBody";
		spin.rotateFrom = new Vector3(0f, 180f, 0f);
		spin.rotateTo = new Vector3(0f, -180f, 0f);
		animator.clips.Add(spin);
		animator.clips.Add(Clip("SideMissileDoor", "Doors", 1.5f, false, "SideMissileDoor", "OnSideMissileOpen", 0.5f, "OnSideMissileClosed", 1.5f));
		animator.clips.Add(Clip("BackDoorOpen", "Doors", 1f, false, "BackDoorOpen", "OnRearDoorsOpen", 0.5f));
		animator.clips[0].entry = true;

		// One damage state with one drop pattern of three cones across the road behind the boss
		GameObject coneRoot = Child(boss, "ConePatterns");
		GameObject pattern = Child(coneRoot, "Row");
		pattern.AddComponent<BossConePattern>();
		for (int lane = 1; lane <= 3; lane++)
		{
			GameObject loc = Child(pattern, "Cone" + lane);
			loc.transform.localPosition = new Vector3(MathHelper.calcuateXFromLane(lane), 0f, -20f);
			Set(loc.AddComponent<BossConeLocator>(), "m_delay", 0.2f * lane);
		}
		IList states = (IList)typeof(BossCreamAiBrain).GetField("m_damageStateCfg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(brain);
		object state = Activator.CreateInstance(typeof(BossCreamAiBrain).GetNestedType("DamageStateConfig", BindingFlags.NonPublic));
		Set(state, "m_coneLocRoot", coneRoot);
		Set(state, "m_turnAndFireInterval", new Vector2(15f, 15f));
		Set(state, "m_holdTurnInterval", new Vector2(5f, 5f));
		Set(state, "m_rocketFireInterval", new Vector2(1.5f, 2f));
		states.Add(state);

		GameObject cone = Prefab("Cone");
		cone.AddComponent<SphereCollider>().isTrigger = true;
		cone.AddComponent<SKSplineAnimator>().Velocity = 40f;
		cone.AddComponent<StaticProjectile>();
		cone.AddComponent<SKLobGenerator>().LobPaths.Add(new SKLobPath());
		Set(brain, "m_conePrefab", cone);
		return boss;
	}

	/// <summary>An animator state's clip: its state, layer, length, looping, the trigger that starts it, and its events
	/// (name, time in seconds).</summary>
	static AnimatorStateClip Clip(string state, string layer, float length, bool loop, string trigger, params object[] events)
	{
		AnimatorStateClip clip = new AnimatorStateClip { state = state, layer = layer, length = length, loop = loop, trigger = trigger };
		for (int i = 0; i < events.Length; i += 2)
			clip.events.Add(new AnimationEvent { functionName = (string)events[i], time = (float)events[i + 1] });
		return clip;
	}

	static GameObject BossGhost()
	{
		GameObject boss = AiCar("BossGhost", 800f, 0f);
		boss.AddComponent<Animator>();
		boss.AddComponent<Propulsion>();
		SKSplineAnimator splineRun = boss.AddComponent<SKSplineAnimator>();
		splineRun.Run = true;
		splineRun.Velocity = 10f;
		boss.AddComponent<SKDemoCarController>();
		boss.AddComponent<BossDesignator>();
		boss.AddComponent<BossScript>();
		BossGhostBrain brain = boss.AddComponent<BossGhostBrain>();
		foreach (string gun in new[] { "m_mineFireManager", "m_missileFireManager", "m_turretFireManager" })
			Set(brain, gun, Gun(boss, gun));
		Set(brain, "m_body", Child(boss, "Body"));
		Set(brain, "m_undercarriage", Child(boss, "Undercarriage"));
		Set(brain, "m_dustLoc", Child(boss, "DustLoc").transform);
		Set(brain, "m_splineTargetLane", 2);
		// The swing splines start where the boss is; the brain keeps them level with the player.
		Set(brain, "m_splinePrefab", Spline("GhostSwingIn", false, Vector3.zero, new Vector3(4f, 0f, 20f), new Vector3(0f, 0f, 40f), new Vector3(0f, 0f, 50f),
			null, null, null, "DeactivateSplineInController"));
		Set(brain, "m_splinePrefabOut", Spline("GhostSwingOut", false, Vector3.zero, new Vector3(-4f, 0f, 20f), new Vector3(0f, 0f, 40f), new Vector3(0f, 0f, 50f),
			null, null, null, "DeactivateSplineOutController"));
		return boss;
	}

	static GameObject BossJet()
	{
		GameObject boss = AiCar("BossJet", 600f, 0f);
		boss.AddComponent<BossDesignator>();
		boss.AddComponent<BossScript>();
		BossJetBrain brain = boss.AddComponent<BossJetBrain>();
		Set(brain, "m_plasmaManager", Gun(boss, "Plasma"));
		BurstFireManager[] missiles = new BurstFireManager[4];
		for (int i = 0; i < missiles.Length; i++)
			missiles[i] = Gun(boss, "Missiles" + i);
		Set(brain, "m_missileManagers", missiles);
		return boss;
	}
}
