// The car area of the start: the player car prefab ("Player Cars"/"Spectre") with its real components, its weapon
// launcher and the FireManager prefab its FireConfigManager instantiates, the projectiles (the "Weapons" prefabs and
// the weapon manifests' visual prefabs), the special weapon, the pickups with their drop scheduler, the world bend on
// the main camera and the sound clips these parts play; and the car's parts of the in-game HUD (AddCarHud).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Echo;

static partial class BootScene
{
	/// <summary>
	/// Builds the car's prefabs in an order the later steps rely on: the shockwave exists before
	/// the lob shell and the hub take it, the four visual prefabs exist before the manifest loop
	/// hands them out, the nuke exists before the car's PlayerWeaponManager, and the fire managers
	/// exist before FireConfigManager is given one of them.
	/// </summary>
	static partial void AddCarPrefabs()
	{
		// Each name becomes its own silent entry in the hub's SoundManager through AddCarClips, so
		// a part that plays one of these names finds a clip.
		AddCarClips("Missile Impact", "LOB explosion", "Lightning weapon", "Health Charge", "Pickup");

		// The chase camera is the main camera (the reticle and the targeting mode read Camera.main); it swings the
		// world's bend.
		GameObject chaseCamera = (GameObject)typeof(CarCameraMgr).GetField("m_chaseCameraPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(HubPrefab<CarCameraMgr>("m_cameraManagerPrefab"));
		chaseCamera.tag = "MainCamera";
		BenderRTController bender = chaseCamera.AddComponent<BenderRTController>();
		bender.MaxHill = 2.0f;
		bender.MovingHillDelta = 0.01f;
		bender.MaxCurvature = 2.0f;
		bender.MovingCurveDelta = 0.005f;

		// Projectiles
		GameObject bullet = Prefab("bullet01");
		// The bullet colours itself: BulletColor's list holds the bullet's own object, which gets
		// this renderer and a fresh Standard material just before.
		bullet.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		bullet.AddComponent<Projectile>();
		Set(bullet.AddComponent<BulletColor>(), "m_colorize", new List<GameObject> { bullet });
		AddToMap(GlobalMap, "Weapons", "bullet01", bullet);

		GameObject missile = Prefab("HomingMissile");
		Projectile missileProjectile = missile.AddComponent<Projectile>();
		// The id "homingWeapon" is the same id the manifest loop below maps to this prefab and the
		// same category the burst missile manager uses.
		Set(missileProjectile, "m_weaponId", "homingWeapon");
		Set(missileProjectile, "m_damage", 25.0f);

		GameObject shockwave = Prefab("Shockwave");
		// the blast grows to its full radius of 15 m (a tenth of the start size) over 0.3 s
		ParticleSystem blast = shockwave.AddComponent<ParticleSystem>();
		blast.startSize = 150.0f;
		ParticleSystem.SizeOverLifetimeModule growth = blast.sizeOverLifetime;
		// The size multiplier is 1.0 times a linear curve from 0 at time 0 to 1 at time 0.3;
		// halfway, at 0.15, the factor is 0.5, so a particle's size is 150 × 0.5 = 75.
		growth.size = new ParticleSystem.MinMaxCurve(1.0f, AnimationCurve.Linear(0.0f, 0.0f, 0.3f, 1.0f));
		shockwave.AddComponent<Shockwave>();
		// One shockwave prefab is shared: the hub keeps it as the stun shockwave and the lob shell
		// keeps it as the one it spawns.
		Set(Hub, "m_stunShockwavePrefab", shockwave);
		GameObject lob = Prefab("LobShell");
		Set(lob.AddComponent<LobProjectile>(), "m_shockwavePrefab", shockwave);

		GameObject boltGenerator = Prefab("LightningGenerator");
		boltGenerator.AddComponent<DigitalRuby.ThunderAndLightning.LightningBoltScript>();
		GameObject lightning = Prefab("LightningProjectile");
		Set(lightning.AddComponent<LightningProjectile>(), "m_lightningGeneratorPrefab", boltGenerator);

		GameObject nukeBlast = Prefab("NukeBlast");
		nukeBlast.AddComponent<SelfDestruct>().selfdestruct_in = 1.0f;

		// Two upgrade levels, the second larger in every figure: 3 chain links against 2, range 80
		// against 60, jump radius 25 against 20, stun 1.5 against 1.0, damage ×1.5 and 4 against 3
		// for duration.
		LightningWeaponManifest lightningManifest = Weapon<LightningWeaponManifest>("lightningWeapon", "loc_WEAPON_LIGHTNING", 0, 200);
		lightningManifest.Levels.Add(new LightningWeaponManifest.LightningLevel { ChainNumber = 2, MaxRange = 60.0f, JumpRadius = 20.0f, StunTime = 1.0f, DamageModifier = 1.0f, Duration = 3.0f });
		lightningManifest.Levels.Add(new LightningWeaponManifest.LightningLevel { ChainNumber = 3, MaxRange = 80.0f, JumpRadius = 25.0f, StunTime = 1.5f, DamageModifier = 1.5f, Duration = 4.0f });
		// The lightning manifest joins the list before the loop, so its levels get the lightning
		// prefab too.
		WeaponManifests.Add(lightningManifest);
		foreach (WeaponManifest weapon in WeaponManifests)
		{
			// The id tests come before the SpecialWeaponManifest test, so a special manifest with
			// one of these three ids gets that id's prefab; any manifest matching none of them
			// gets null.
			GameObject visual = weapon.Id == "homingWeapon" ? missile : weapon.Id == "lobWeapon" ? lob : weapon.Id == "lightningWeapon" ? lightning : weapon is SpecialWeaponManifest ? nukeBlast : null;
			// Every upgrade level of a weapon gets the same visual, so upgrading changes the
			// numbers but not the look.
			for (int i = 0; i < weapon.GetNumberUpgradeLevels(); i++)
				weapon.GetUpgradeLevel(i).VisualPrefab = visual;
		}

		GameObject nuke = Prefab("Nuke");
		nuke.AddComponent<AudioSource>();
		// 22050 samples at 44100 Hz in one channel make a half-second silent clip; the same clip
		// fills all three slots.
		AudioClip nukeClip = AudioClip.Create("Nuke", 22050, 1, 44100, false);
		Set(nuke.AddComponent<Nuke>(), "m_clips", new[] { nukeClip, nukeClip, nukeClip });

		// The FireManager prefab: the front gun fires bullets at a fixed rate, a tap fires homing missile bursts or the
		// lightning while the car holds that ammo (the gun only while a touch is down), and the targeting mode fires its missiles at a boss's mounts.
		GameObject fireManagers = Prefab("PlayerFireManager");
		FixedRateFireManager gun = fireManagers.AddComponent<FixedRateFireManager>();
		// A 0.25 s interval gives four bullets a second while a touch is down.
		gun.FireInterval = 0.25f;
		gun.OnlyOnInputDown = true;
		// The launcher id "front" has to match the id given to the car's WeaponLauncher below, or
		// the shot has no launcher to leave from.
		gun.m_managedShots.Add(new ManagedShot { m_launcherId = "front", m_projectileType = "bullet01" });
		BurstFireManager missiles = fireManagers.AddComponent<BurstFireManager>();
		missiles.m_powerupCategory = "homingWeapon";
		missiles.UseTapToShoot = true;
		missiles.ProjectilesPerBurst = 3;
		// Three missiles per burst from the front launcher, with a horizontal spread of 10.
		missiles.m_managedShots.Add(new ManagedShot { m_launcherId = "front", m_projectileType = "homingWeapon", m_hSpread = 10.0f, m_headingSmoother = 1.0f });
		LightningFireManager bolts = fireManagers.AddComponent<LightningFireManager>();
		bolts.m_powerupCategory = "lightningWeapon";
		GameObject zap = Prefab("Zap");
		// One entry, whose one Zap prefab serves as both the zap and the stun effect.
		bolts.ClassHitPFXList.Add(new LightningFireManager.ClassHitPFX { AiCarType = AiChaserSpawnerScript.AiType.MaxTypes, ZapPFXPrefab = zap, StunPFXPrefab = zap });
		GameObject tatCamera = Prefab("TATCamera");
		tatCamera.AddComponent<Camera>();
		TATFireManager tat = fireManagers.AddComponent<TATFireManager>();
		Set(tat, "m_tatCameraPrefab", tatCamera);
		// Three homing shots from the front launcher, one managed shot per loop pass.
		for (int i = 0; i < 3; i++)
			tat.m_managedShots.Add(new ManagedShot { m_launcherId = "front", m_projectileType = "homingWeapon", m_headingSmoother = 1.0f });

		// The player car
		GameObject car = Prefab("Spectre");
		car.tag = "Player";
		car.layer = LayerMask.NameToLayer("Player");
		Rigidbody carBody = car.AddComponent<Rigidbody>();
		// Kinematic and without gravity, so physics never moves the car; only its scripts do.
		carBody.isKinematic = true;
		carBody.useGravity = false;
		BoxCollider carBox = car.AddComponent<BoxCollider>();
		// A 1.5 m tall box centred 0.75 m up puts its bottom at y = 0 and its top at 1.5 m.
		carBox.center = new Vector3(0f, 0.75f, 0f);
		carBox.size = new Vector3(2f, 1.5f, 4.5f);
		// The empty Body child is the transform CarVisualDynScript gets as m_body.
		GameObject body = new GameObject("Body");
		body.transform.SetParent(car.transform);
		car.AddComponent<CarScript>();
		Set(car.AddComponent<HealthComp>(), "m_health", 100.0f);
		car.AddComponent<PlayerDyn>();
		// The car carries an AiNavBrain, but it starts disabled.
		car.AddComponent<AiNavBrain>().enabled = false;
		car.AddComponent<TargetCone>();
		car.AddComponent<PlayerSkinController>();
		Set(car.AddComponent<CarVisualDynScript>(), "m_body", body.transform);
		Set(car.AddComponent<PlayerWeaponManager>(), "m_specialPrefab", nuke);
		GameObject front = new GameObject("FrontGun");
		front.transform.SetParent(car.transform);
		GameObject fireLoc = new GameObject("FireLoc");
		fireLoc.transform.SetParent(front.transform);
		// The box reaches 2.25 m forward (half of 4.5), so a fire point at z = 2.5 sits 0.25 m
		// ahead of the car's front face.
		fireLoc.transform.localPosition = new Vector3(0.0f, 1.0f, 2.5f);
		WeaponLauncher launcher = front.AddComponent<WeaponLauncher>();
		Set(launcher, "m_fireLoc", fireLoc.transform);
		Set(launcher, "m_launcherId", "front");
		FireConfigManager fireConfig = car.AddComponent<FireConfigManager>();
		// The component handed over is the gun, which shares its object with the missile,
		// lightning and targeting managers.
		Set(fireConfig, "FireManagerPrefab", gun);
		Set(fireConfig, "CarsWeaponLaunchers", new[] { launcher });
		AddToMap(LevelMap, "Player Cars", "Spectre", car);
		// Both car names lead to the one Spectre prefab.
		AddToMap(LevelMap, "Player Cars", "Roadster", car);

		// Pickups, dropped ahead of the player by the spawner under the level's map
		GameObject homingAmmo = Pickup<AmmoPickupComp>("HomingAmmo", p => { Set(p, "m_category", "homingWeapon"); Set(p, "m_projectileType", "homingWeapon"); });
		// Unlike the homing ammo, the lightning ammo's value is set explicitly, to 3.
		GameObject lightningAmmo = Pickup<AmmoPickupComp>("LightningAmmo", p => { Set(p, "m_category", "lightningWeapon"); Set(p, "m_projectileType", "lightningWeapon"); Set(p, "m_value", 3); });
		GameObject health = Pickup<HealthPickupComp>("HealthPickup", p => Set(p, "m_collectClipName", "Pickup"));
		GameObject tatPickup = Pickup<TATPickupComp>("TATPickup", p => { });
		// Only the health and targeting pickups are entered in the map; the two ammo pickups
		// appear only in the drop table below.
		foreach (GameObject pickup in new[] { health, tatPickup })
			AddToMap(LevelMap, "Weapon Pickups", pickup.name, pickup);

		GameObject spawner = new GameObject("WeaponPickupSpawner");
		spawner.transform.SetParent(LevelMap.transform);
		// The kinematic Rigidbody lets the child trigger collider report contacts without physics
		// moving the spawner.
		spawner.AddComponent<Rigidbody>().isKinematic = true;
		GameObject spawnTrigger = new GameObject("SpawnPointTrigger");
		spawnTrigger.transform.SetParent(spawner.transform);
		spawnTrigger.AddComponent<BoxCollider>().isTrigger = true;
		WeaponPickupSpawner drops = spawner.AddComponent<WeaponPickupSpawner>();
		Set(drops, "m_SpawnPointTrigger", spawnTrigger);
		// Each curve's keys are (level, drop value): homing stays at 1 from level 0 to 50;
		// lightning is 0 at level 1 and 0.5 from level 2 on; health stays at 0.3 and the targeting
		// pickup at 0.1.
		drops.DropRateItems = new[]
		{
			new WeaponPickupSpawner.DropRateInfo { PickupPrefab = homingAmmo, DropPercentPerLevel = new AnimationCurve(new Keyframe(0, 1), new Keyframe(50, 1)) },
			new WeaponPickupSpawner.DropRateInfo { PickupPrefab = lightningAmmo, DropPercentPerLevel = new AnimationCurve(new Keyframe(1, 0), new Keyframe(2, 0.5f), new Keyframe(50, 0.5f)) },
			new WeaponPickupSpawner.DropRateInfo { PickupPrefab = health, DropPercentPerLevel = new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(50, 0.3f)) },
			new WeaponPickupSpawner.DropRateInfo { PickupPrefab = tatPickup, DropPercentPerLevel = new AnimationCurve(new Keyframe(0, 0.1f), new Keyframe(50, 0.1f)) },
		};
	}

	/// <summary>The car's parts of the in-game HUD, put under the HUD by the screens part: the special-charge meter, the
	/// lock-on reticle, the enemy-kill tally (rows for 1 to 5 enemies, as GameInfo.EnemyCount can be) and the targeting-mode UI tagged "TAT UI".</summary>
	public static void AddCarHud(Transform hud)
	{
		GameObject meter = new GameObject("SpecialMeter", typeof(RectTransform));
		meter.transform.SetParent(hud, false);
		SpecialMeter special = meter.AddComponent<SpecialMeter>();
		// The slider and its fill image sit on the meter's own object.
		Set(special, "m_slider", meter.AddComponent<UnityEngine.UI.Slider>());
		Set(special, "m_fill", meter.AddComponent<UnityEngine.UI.Image>());

		GameObject reticle = new GameObject("Reticle", typeof(RectTransform), typeof(UnityEngine.UI.Image));
		reticle.transform.SetParent(hud, false);
		Reticle lockOn = reticle.AddComponent<Reticle>();
		// Stage is a non-public nested type, so its list is built by reflection: List<Stage>
		// through MakeGenericType, filled with Activator-made stages, so the value fits the
		// field's own type.
		System.Type stageType = typeof(Reticle).GetNestedType("Stage", BindingFlags.NonPublic);
		System.Collections.IList stages = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(stageType));
		// Three stages of 0.5 each, 1.5 in all, each with an empty sprite.
		for (int i = 0; i < 3; i++)
		{
			object stage = System.Activator.CreateInstance(stageType);
			Set(stage, "sprite", new Sprite());
			Set(stage, "duration", 0.5f);
			stages.Add(stage);
		}
		Set(lockOn, "m_stages", stages);

		GameObject tally = new GameObject("EnemyKills", typeof(RectTransform));
		tally.transform.SetParent(hud, false);
		EnemyKillController kills = tally.AddComponent<EnemyKillController>();
		// Row r holds r nodes, so the five rows hold 1 + 2 + 3 + 4 + 5 = 15 nodes, one row for
		// each possible enemy count.
		for (int row = 1; row <= 5; row++)
		{
			EnemyKillParent parent = new GameObject("Row" + row, typeof(RectTransform)).AddComponent<EnemyKillParent>();
			parent.transform.SetParent(tally.transform, false);
			for (int i = 0; i < row; i++)
			{
				EnemyKillNode node = new GameObject("Enemy" + i, typeof(RectTransform)).AddComponent<EnemyKillNode>();
				node.transform.SetParent(parent.transform, false);
				// Each node gets a Glow and an X child, both parented under the node.
				node.m_glow = new GameObject("Glow", typeof(RectTransform)).transform;
				node.m_glow.SetParent(node.transform, false);
				node.m_x = new GameObject("X", typeof(RectTransform)).transform;
				node.m_x.SetParent(node.transform, false);
				parent.m_nodes.Add(node);
			}
			kills.m_enemies.Add(parent);
		}

		GameObject tat = new GameObject("TAT UI", typeof(RectTransform));
		tat.tag = "TAT UI";
		tat.transform.SetParent(hud, false);
		TATUIManager tatUI = tat.AddComponent<TATUIManager>();
		Set(tatUI, "m_tatActivateButtonScript", TATButton<TATButtonScript>("Activate", tat.transform));
		Set(tatUI, "m_tatNextButtonScript", TATButton<TATNextButtonScript>("Next", tat.transform));
		Set(tatUI, "m_tatSelectButtonScript", TATButton<TATSelectButtonScript>("Select", tat.transform));
		// Each field name doubles as the name of the label object made for it.
		foreach (string text in new[] { "m_tatAssignedText", "m_tatRemainingText" })
		{
			GameObject label = new GameObject(text, typeof(RectTransform));
			label.transform.SetParent(tat.transform, false);
			Set(tatUI, text, label.AddComponent<UnityEngine.UI.Text>());
		}
	}

	/// <summary>
	/// A UI button whose Image is its target graphic, carrying a T whose OnPressed instance method
	/// is found by name and bound as a persistent click listener; Delegate.CreateDelegate throws if
	/// T has no matching parameterless OnPressed.
	/// </summary>
	static T TATButton<T>(string name, Transform parent) where T : Component
	{
		GameObject button = new GameObject(name, typeof(RectTransform), typeof(UnityEngine.UI.Image));
		button.transform.SetParent(parent, false);
		UnityEngine.UI.Button click = button.AddComponent<UnityEngine.UI.Button>();
		click.image = button.GetComponent<UnityEngine.UI.Image>();
		T script = button.AddComponent<T>();
		click.onClick.AddPersistentListener((UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), script, "OnPressed"));
		return script;
	}

	/// <summary>
	/// A pickup prefab with a trigger sphere and a T component; setup receives the new component
	/// before the prefab is returned, and the targeting pickup passes an empty setup.
	/// </summary>
	static GameObject Pickup<T>(string name, System.Action<T> setup) where T : Component
	{
		GameObject pickup = Prefab(name);
		pickup.AddComponent<SphereCollider>().isTrigger = true;
		setup(pickup.AddComponent<T>());
		return pickup;
	}

	/// <summary>Adds silent clips under these names to the hub's SoundManager prefab; every clip gets a mixer group, as
	/// SoundManager looks each clip's group up.</summary>
	static void AddCarClips(params string[] names)
	{
		// The SoundManager prefab is read from the hub's non-public field by reflection.
		SoundManager sounds = (SoundManager)typeof(EchoServiceLocator).GetField("m_soundManagerPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Hub);
		// Existing entries are copied first, so the clips already there are kept; the names are
		// appended without a duplicate check, so a name already present gets a second entry.
		List<SoundManager.NamedClip> clips = new List<SoundManager.NamedClip>(sounds.m_clips);
		foreach (string name in names)
			clips.Add(new SoundManager.NamedClip { m_name = name, m_clips = new[] { AudioClip.Create(name, 22050, 1, 44100, false) } });
		// A single new group is shared; only entries without a group get it, and groups already
		// set are left as they are.
		UnityEngine.Audio.AudioMixerGroup sfx = new UnityEngine.Audio.AudioMixerGroup();
		foreach (SoundManager.NamedClip clip in clips)
			if (clip.m_mixerGroup == null)
				clip.m_mixerGroup = sfx;
		// The list goes back as a new array, replacing the prefab's old one.
		sounds.m_clips = clips.ToArray();
	}
}
