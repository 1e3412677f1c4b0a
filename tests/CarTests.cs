using System.Collections.Generic;
using Echo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The car and combat jobs. Each test gets a hub (EchoServiceLocator.singleton) holding the services the car code
    /// reads: GameInfo, InventoryManager with the test's weapon manifests, SoundManager, the poolable manager, the start's
    /// global "Weapons" map and an AI and a traffic spawner; the player car and the car's HUD parts are the start's.
    /// </summary>
    public class CarTests : StartTest
    {
        readonly GameObject m_holder;
        readonly EchoServiceLocator m_hub;
        readonly List<WeaponManifest> m_weapons = new List<WeaponManifest>();
        readonly List<string> m_signals = new List<string>();

        public CarTests()
        {
            m_holder = PrefabHolder();
            GameObject hubObject = new GameObject("Hub");
            hubObject.SetActive(false);
            m_hub = hubObject.AddComponent<EchoServiceLocator>();
            EchoServiceLocator.singleton = m_hub;

            GameObject services = new GameObject("Services");
            services.SetActive(false);
            GameInfo info = services.AddComponent<GameInfo>();
            Set(info, "m_initCarUnlocks", ScriptableObject.CreateInstance<InventoryManifest>());
            InventoryManager inventory = services.AddComponent<InventoryManager>();
            Set(inventory, "m_weapons", m_weapons);
            SoundManager sound = services.AddComponent<SoundManager>();
            List<SoundManager.NamedClip> clips = new List<SoundManager.NamedClip>();
            foreach (string clip in new[] { "Shoot", "Missile Impact", "LOB explosion", "Lightning weapon", "Health Charge", "Pickup" })
                clips.Add(new SoundManager.NamedClip { m_name = clip, m_clips = new[] { AudioClip.Create(clip, 100, 1, 44100, false) }, m_mixerGroup = new UnityEngine.Audio.AudioMixerGroup() });
            sound.m_clips = clips.ToArray();
            sound.m_groupSettings = new SoundManager.MixerGroupSettings[0];
            sound.m_soundSourcePrefab = new GameObject("Source", typeof(AudioSource)).GetComponent<AudioSource>();
            sound.m_soundSourcePrefab.transform.SetParent(m_holder.transform);
            VelvaLia.Util.Impl.TALDEVANPoolableManager pool = services.AddComponent<VelvaLia.Util.Impl.TALDEVANPoolableManager>();
            services.SetActive(true);
            Set(m_hub, "m_gameInfo", info);
            Set(m_hub, "m_inventoryManager", inventory);
            Set(m_hub, "<SoundManager>k__BackingField", sound);
            Set(m_hub, "<PoolableManager>k__BackingField", pool);

            Set(m_hub, "m_globalPrefabFactory", new EchoPrefabFactory(BootScene.GlobalMap));
            PrefabMap level = new GameObject("LevelMap").AddComponent<PrefabMap>();
            level.Categories = new List<Category>();
            m_hub.PrefabMap = level;

            // Awake makes their lists; their own Update needs the road, which these jobs do not.
            m_hub.AiSpawner = new GameObject("AiSpawner").AddComponent<AiChaserSpawnerScript>();
            m_hub.AiSpawner.enabled = false;
            m_hub.FodderSpawner = new GameObject("FodderSpawner").AddComponent<EndlessFodderSpawner>();
            m_hub.FodderSpawner.enabled = false;
        }

        public override void Dispose()
        {
            EngineHost.OnFrame -= VelvaLia.Util.Impl.TALDEVANBulletTime.Update;
            base.Dispose();
        }

        // ---- helpers ---------------------------------------------------------------------------------------------

        GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(m_holder.transform);
            return go;
        }

        T Weapon<T>(string id, GameObject visual, float damageModifier = 1.0f) where T : WeaponManifest
        {
            T weapon = ScriptableObject.CreateInstance<T>();
            Set(weapon, "m_id", id);
            Set(weapon, "m_upgradeLevels", new List<WeaponUpgradeLevel> { new WeaponUpgradeLevel { VisualPrefab = visual, DamageModifier = damageModifier } });
            m_weapons.Add(weapon);
            return weapon;
        }

        /// <summary>The start's projectile prefab of a weapon.</summary>
        static GameObject StartWeapon(string id)
        {
            return BootScene.WeaponManifests.Find(w => w.Id == id).GetUpgradeLevel(0).VisualPrefab;
        }

        /// <summary>The start's player car, after its first frame.</summary>
        CarScript PlayerCar(float speed = 0.0f)
        {
            CarScript car = Object.Instantiate(BootScene.LevelMap.GetPrefab("Player Cars", "Spectre")).GetComponent<CarScript>();
            m_hub.PlayerCar = car;
            car.Speed = speed;
            EngineHost.Frame();
            return car;
        }

        /// <summary>An enemy car, after its first frame, on layer and tag AiCar (or Fodder) with the given health.</summary>
        GameObject Enemy(Vector3 pos, float health = 10.0f, string tag = "AiCar")
        {
            GameObject car = new GameObject(tag + "Car");
            car.SetActive(false);
            car.tag = tag;
            car.layer = LayerMask.NameToLayer(tag);
            car.transform.position = pos;
            car.AddComponent<BoxCollider>();
            car.AddComponent<CarScript>();
            Set(car.AddComponent<HealthComp>(), "m_health", health);
            car.SetActive(true);
            EngineHost.Frame();
            return car;
        }

        void Watch(string signal) { EchoSignalManager.Instance.SubscribeToSignal(signal, () => m_signals.Add(signal)); }

        void NoExceptions() { Assert.Empty(EngineHost.Exceptions); }

        /// <summary>The start's car parts of the HUD, live: the special meter, the reticle, the kill tally and the targeting UI.</summary>
        static Transform Hud()
        {
            GameObject hud = new GameObject("Hud", typeof(RectTransform));
            hud.SetActive(false);
            BootScene.AddCarHud(hud.transform);
            hud.SetActive(true);
            return hud.transform;
        }

        // ---- car and weapons -------------------------------------------------------------------------------------

        [Fact]
        public void PlayerCarDrivesForwardReportsDistanceAndKeepsPlayerZ()
        {
            float moved = 0.0f;
            EchoSignalManager.Instance.SubscribeToSignal<float>("kPlayerMovedForward", d => moved += d);
            CarScript car = PlayerCar(60.0f);
            CarScript traffic = Enemy(new Vector3(0, 0, 10), 10, "Fodder").GetComponent<CarScript>();
            traffic.Speed = 30.0f;
            traffic.SetTargetSpeed(40.0f);

            EngineHost.RunFor(1.0f);

            Assert.InRange(car.transform.position.z, 60.0f, 62.0f);
            Assert.InRange(moved, 60.0f, 62.0f);
            Assert.Equal((int)car.transform.position.z, m_hub.GameInfo.PlayerZ);
            Assert.InRange(traffic.Speed, 39.9f, 40.1f);
            NoExceptions();
        }

        [Fact]
        public void ProjectileFliesHitsAndKillsAnAiCar()
        {
            EchoSignalManager.Instance.SubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", (p, from, to) => m_signals.Add(to.name));
            List<GameObject> killed = new List<GameObject>();
            EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", (go, p, r, t) => killed.Add(go));
            CarScript car = PlayerCar();
            GameObject enemy = Enemy(new Vector3(0, 1, 8));

            car.GetComponentInChildren<WeaponLauncher>().Shoot("bullet01", 0);
            EngineHost.RunFor(0.5f);

            Assert.Equal(new List<GameObject> { enemy }, killed);
            Assert.Equal(new[] { "AiCarCar" }, m_signals);
            Assert.Null(Object.FindObjectOfType<Projectile>());
            Assert.True(enemy == null);
            NoExceptions();
        }

        [Fact]
        public void ProjectileDamageAppliesWeaponModifierStreakAndArmour()
        {
            CarScript car = PlayerCar();
            GameObject missile = Prefab("Missile");
            Set(missile.AddComponent<Projectile>(), "m_weaponId", "homingWeapon");
            WeaponManifest manifest = Weapon<WeaponManifest>("homingWeapon", missile, 2.0f);
            manifest.GetUpgradeLevel(0).ConsecutiveHitModifiers = new[] { 1.0f, 1.5f };
            GameObject enemy = Enemy(new Vector3(0, 1, 8), 100);
            HealthComp health = enemy.GetComponent<HealthComp>();
            WeaponLauncher launcher = car.GetComponentInChildren<WeaponLauncher>();

            launcher.Shoot("homingWeapon", 0);
            EngineHost.RunFor(0.5f);
            Assert.Equal(80.0f, health.Health, 3);   // 10 x 2, first hit of the streak

            launcher.Shoot("homingWeapon", 0);
            EngineHost.RunFor(0.5f);
            Assert.Equal(50.0f, health.Health, 3);   // 10 x 2 x 1.5 on the second hit in a row

            enemy.GetComponent<CarScript>().SetArmorLevel(7);
            launcher.Shoot("homingWeapon", 0);
            EngineHost.RunFor(0.5f);
            Assert.Equal(35.0f, health.Health, 3);   // armour 7 halves the 30
            NoExceptions();
        }

        [Fact]
        public void PlayerBulletsTakeThePlayersTint()
        {
            CarScript car = PlayerCar();
            Set(car.GetComponent<PlayerDyn>(), "m_bulletTint", Color.red);

            car.GetComponentInChildren<WeaponLauncher>().Shoot("bullet01", 0);
            EngineHost.Frame();

            MeshRenderer shot = Object.FindObjectOfType<Projectile>().GetComponent<MeshRenderer>();
            Assert.Equal(Color.red, shot.material.GetColor("_Color"));
            NoExceptions();
        }

        [Fact]
        public void LobShellHitsDirectlyThenItsShockwaveHitsTheRest()
        {
            CarScript car = PlayerCar();
            GameObject shell = StartWeapon("lobWeapon");
            Get<GameObject>(shell.GetComponent<LobProjectile>(), "m_shockwavePrefab").GetComponent<ParticleSystem>().startSize = 100.0f;
            GameObject lob = Object.Instantiate(shell);
            lob.GetComponent<LobProjectile>().Car = car;
            Weapon<WeaponManifest>("lobWeapon", lob);
            GameObject direct = Enemy(new Vector3(0, 0, 0), 1000);
            GameObject near = Enemy(new Vector3(2, 0, 0), 1000);

            Call(lob.GetComponent<LobProjectile>(), "OnTriggerEnter", direct.GetComponent<Collider>());
            EngineHost.RunFor(1.0f);

            Assert.Equal(900.0f, direct.GetComponent<HealthComp>().Health, 3);
            Assert.True(lob == null);
            Assert.True(near.GetComponent<HealthComp>().Health < 1000.0f);
            Assert.Null(Object.FindObjectOfType<Shockwave>());
            NoExceptions();
        }

        [Fact]
        public void ChainLightningStunsAndDamagesTheChainUntilItsTimeRunsOut()
        {
            List<float> ammo = new List<float>();
            EchoSignalManager.Instance.SubscribeToSignal<string, float>("WeapAmmoPercentUpdated", (id, pct) => ammo.Add(pct));
            CarScript car = PlayerCar();
            LightningWeaponManifest manifest = Weapon<LightningWeaponManifest>("lightningWeapon", StartWeapon("lightningWeapon"));
            manifest.Levels.Add(new LightningWeaponManifest.LightningLevel { ChainNumber = 1, MaxRange = 50, JumpRadius = 20, StunTime = 1, DamageModifier = 1, Duration = 1 });
            GameObject first = Enemy(new Vector3(0, 0, 10), 100);
            GameObject second = Enemy(new Vector3(3, 0, 25), 100);
            GameObject outOfReach = Enemy(new Vector3(0, 0, 70), 100);
            m_hub.AiSpawner.AiCars.AddRange(new[] { first, second, outOfReach });

            EchoInputSignalManager.Instance.EmitSignal("ShootTap");           // no lightning ammo yet
            EngineHost.Frame();
            Assert.Null(Object.FindObjectOfType<LightningProjectile>());
            EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", "lightningWeapon", "lightningWeapon", 1);
            EchoInputSignalManager.Instance.EmitSignal("ShootTap");
            EngineHost.RunFor(0.5f);

            Assert.NotNull(Object.FindObjectOfType<LightningProjectile>());
            Assert.InRange(first.GetComponent<HealthComp>().Health, 94.0f, 96.0f);
            Assert.InRange(second.GetComponent<HealthComp>().Health, 94.0f, 96.0f);
            Assert.Equal(100.0f, outOfReach.GetComponent<HealthComp>().Health);

            EngineHost.RunFor(0.6f);
            Assert.Null(Object.FindObjectOfType<LightningProjectile>());
            Assert.InRange(ammo[ammo.Count - 1], -0.05f, 0.02f);
            NoExceptions();
        }

        [Fact]
        public void NukeDetonatesOnEveryEnemyAndTraffic()
        {
            Watch("kScreenWipeImmediate");
            CarScript car = PlayerCar();
            Weapon<SpecialWeaponManifest>("special", StartWeapon("special"), 2.0f);
            m_hub.GameInfo.SetWeaponLevel("special", 0);
            GameObject ai = Enemy(new Vector3(0, 0, 500), 200);
            GameObject traffic = Enemy(new Vector3(5, 0, -50), 200, "Fodder");
            m_hub.AiSpawner.AiCars.Add(ai);
            m_hub.FodderSpawner.FodderCars.Add(traffic.GetComponent<CarScript>());
            GameObject nuke = Object.Instantiate(Get<GameObject>(car.GetComponent<PlayerWeaponManager>(), "m_specialPrefab"));

            Object.Destroy(nuke);
            EngineHost.Frame();

            Assert.Equal(100.0f, ai.GetComponent<HealthComp>().Health, 3);
            Assert.Equal(100.0f, traffic.GetComponent<HealthComp>().Health, 3);
            Assert.Equal(new[] { "kScreenWipeImmediate" }, m_signals);
            NoExceptions();
        }

        [Fact]
        public void FireConfigManagerMountsTheFireManagersAndTheyFireThroughTheLaunchers()
        {
            List<string> ammoUpdates = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<string, int>("kWeapAmmoUpdated", (c, n) => ammoUpdates.Add(c + " " + n));
            List<int> ammoChanges = new List<int>();
            EchoSignalManager.Instance.SubscribeToSignal<int>("kAddWeapAmmo", n => ammoChanges.Add(n));
            GameObject missile = Prefab("Missile");
            Set(missile.AddComponent<Projectile>(), "m_weaponId", "homingWeapon");
            Weapon<WeaponManifest>("homingWeapon", missile);
            CarScript car = PlayerCar();
            WeaponLauncher[] launchers = car.GetComponentsInChildren<WeaponLauncher>();
            m_hub.AiSpawner.transform.position = Vector3.zero;
            GameObject flash = Prefab("Flash");
            flash.AddComponent<ParticleSystem>();
            ((PrefabMap)m_hub.PrefabMap).Categories.Add(new Category("ParticleFX") { list = { new WeightedPrefab { name = "Flash", prefab = flash } } });
            Set(launchers[0], "m_muzzleFlash", "Flash");

            EchoInputSignalManager.Instance.EmitSignal("InputBegan", 0);
            EngineHost.RunFor(0.6f);                                      // the gun fires at 0, 0.25 and 0.5
            EchoInputSignalManager.Instance.EmitSignal("InputEnded", 0);
            Assert.Equal(3, Object.FindObjectsOfType<Projectile>().Length);
            Assert.False(launchers[0].GetComponentInChildren<ParticleSystem>().isPlaying);   // each round's flash stops

            EchoInputSignalManager.Instance.EmitSignal("ShootTap");           // no missiles held: nothing
            EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", "homingWeapon", "homingWeapon", 2);
            EchoInputSignalManager.Instance.EmitSignal("ShootTap");
            EngineHost.RunFor(0.5f);
            Projectile[] shots = Object.FindObjectsOfType<Projectile>();
            Assert.Equal(3, System.Array.FindAll(shots, p => p.WeaponId == "homingWeapon").Length);
            Assert.Equal(car.GetComponentInChildren<WeaponLauncher>().gameObject, shots[0].Launcher);
            Assert.Equal(new[] { "homingWeapon 2", "homingWeapon 1" }, ammoUpdates);
            Assert.Equal(new[] { 2, -1 }, ammoChanges);
            NoExceptions();
        }

        [Fact]
        public void AiBurstFireManagerAutoFiresAndClearsDelayedShots()
        {
            PlayerCar();
            GameObject ai = Enemy(new Vector3(0, 0, 30));
            GameObject mount = new GameObject("Mount");
            mount.transform.SetParent(ai.transform);
            mount.transform.localPosition = Vector3.forward * 2;
            WeaponLauncher launcher = mount.AddComponent<WeaponLauncher>();
            Set(launcher, "m_fireLoc", mount.transform);
            BurstFireManager burst = ai.AddComponent<BurstFireManager>();
            burst.ProjectilesPerBurst = 4;
            burst.ProjectilesPerSec = 2;
            burst.m_managedShots.Add(new ManagedShot { m_launcher = launcher, m_projectileType = "bullet01" });

            burst.Shoot();
            EngineHost.RunFor(0.6f);                                      // rounds at 0 and 0.5
            burst.ClearDelayedShots();
            EngineHost.RunFor(1.0f);
            Assert.Equal(2, Object.FindObjectsOfType<Projectile>().Length);

            burst.BurstInterval = 10.0f;
            burst.BurstTimer = 0.1f;
            burst.ProjectilesPerBurst = 1;
            burst.AutoFire = true;
            EngineHost.RunFor(0.2f);
            Assert.Equal(3, Object.FindObjectsOfType<Projectile>().Length);
            NoExceptions();
        }

        [Fact]
        public void DroppedConeHurtsOtherCarsButNotItsOwner()
        {
            CarScript player = PlayerCar();
            GameObject boss = Enemy(new Vector3(0, 0, 20), 100);
            GameObject cone = new GameObject("Cone");
            cone.transform.position = boss.transform.position;
            cone.SetActive(false);
            cone.AddComponent<SphereCollider>().isTrigger = true;
            Set(cone.AddComponent<StaticProjectile>(), "m_damage", 15.0f);
            cone.SetActive(true);
            cone.GetComponent<StaticProjectile>().Car = boss.GetComponent<CarScript>();

            Call(cone.GetComponent<StaticProjectile>(), "OnTriggerEnter", boss.GetComponent<Collider>());
            EngineHost.Frame();
            Assert.True(cone != null);
            Call(cone.GetComponent<StaticProjectile>(), "OnTriggerEnter", player.GetComponent<Collider>());
            EngineHost.Frame();

            Assert.Equal(100.0f, boss.GetComponent<HealthComp>().Health);
            Assert.Equal(85.0f, player.GetComponent<HealthComp>().Health);
            Assert.True(cone == null);
            NoExceptions();
        }

        // ---- targeting mode --------------------------------------------------------------------------------------

        [Fact]
        public void TargetingModeAssignsMissilesToBossMountsAndFiresThemOnExit()
        {
            Application.targetFrameRate = 60;
            Watch("kDeactivateTAT");
            GameObject mainCamera = new GameObject("Main Camera", typeof(Camera));
            mainCamera.tag = "MainCamera";
            new GameObject("CurvedWorld").AddComponent<VacuumShaders.CurvedWorld.CurvedWorld_Controller>();

            TATUIManager uiManager = Hud().GetComponentInChildren<TATUIManager>();
            TATButtonScript activate = Get<TATButtonScript>(uiManager, "m_tatActivateButtonScript");
            TATNextButtonScript next = Get<TATNextButtonScript>(uiManager, "m_tatNextButtonScript");
            TATSelectButtonScript select = Get<TATSelectButtonScript>(uiManager, "m_tatSelectButtonScript");
            Text assigned = Get<Text>(uiManager, "m_tatAssignedText");
            Text remaining = Get<Text>(uiManager, "m_tatRemainingText");

            GameObject boss = new GameObject("BossCream_AI");
            WeaponLauncher[] mounts = new WeaponLauncher[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject mount = new GameObject("Mount" + i);
                mount.transform.SetParent(boss.transform);
                mount.transform.position = new Vector3(i * 4, 0, 40);
                mounts[i] = mount.AddComponent<WeaponLauncher>();
                Set(mounts[i], "m_tatViewLoc", mount.transform);
            }

            CarScript car = PlayerCar();
            GameObject missile = Prefab("Missile");
            missile.AddComponent<Projectile>();
            Weapon<WeaponManifest>("homingWeapon", missile);
            TATFireManager live = car.GetComponentInChildren<TATFireManager>();
            VelvaLia.Util.Impl.TALDEVANBulletTime.SetBlendCompleteCallbacks(
                () => EchoSignalManager.Instance.EmitSignal("BulletTimeInComplete"),
                () => EchoSignalManager.Instance.EmitSignal("BulletTimeOutComplete"));
            EngineHost.OnFrame += VelvaLia.Util.Impl.TALDEVANBulletTime.Update;

            GameObject pickup = new GameObject("TATPickup");
            pickup.AddComponent<TATPickupComp>();
            Call(pickup.GetComponent<TATPickupComp>(), "OnTriggerEnter", car.GetComponent<Collider>());
            Assert.Equal(TATState.BLEND_IN, Get<TATState>(live, "m_state"));
            EngineHost.RunFor(1.5f);
            Assert.Equal(TATState.INTERACT, Get<TATState>(live, "m_state"));
            Assert.Equal(0.0f, Time.timeScale, 2);

            select.OnPressed();
            select.OnPressed();
            Assert.Equal("x2", assigned.text);
            next.OnPressed();
            EngineHost.RunFor(1.2f);
            select.OnPressed();
            Assert.Equal("0", remaining.text);
            activate.OnPressed();
            EngineHost.RunFor(1.5f);

            List<Projectile> shots = new List<Projectile>(Object.FindObjectsOfType<Projectile>());
            Assert.Equal(3, shots.Count);
            Assert.Equal(2, shots.FindAll(p => Get<GameObject>(p, "m_target") == mounts[0].gameObject).Count);
            Assert.Single(shots, p => Get<GameObject>(p, "m_target") == mounts[1].gameObject);
            Assert.Equal(TATState.DISABLED, Get<TATState>(live, "m_state"));
            Assert.Equal(1.0f, Time.timeScale, 2);
            Assert.Contains("kDeactivateTAT", m_signals);
            NoExceptions();
        }

        // ---- pickups ---------------------------------------------------------------------------------------------

        [Fact]
        public void PickupSpawnerDropsAPickupAheadOfThePlayer()
        {
            CarScript car = PlayerCar();
            car.transform.position = new Vector3(0, 0, 50);
            m_hub.FodderSpawner.StaticHazards.Clear();
            GameObject stats = new GameObject("Stats");
            Set(m_hub, "m_statsManager", stats.AddComponent<StatsManager>());
            GameObject ftueObject = new GameObject("FTUE");
            ftueObject.SetActive(false);
            FTUEManager ftue = ftueObject.AddComponent<FTUEManager>();
            Set(ftue, "hasSeenGameFTUE", true);
            Set(m_hub, "<FTUEManager>k__BackingField", ftue);
            GameObject ammo = Prefab("Ammo");
            ammo.AddComponent<AmmoPickupComp>();
            GameObject spawnerObject = new GameObject("Spawner");
            spawnerObject.SetActive(false);
            spawnerObject.AddComponent<Rigidbody>();
            WeaponPickupSpawner spawner = spawnerObject.AddComponent<WeaponPickupSpawner>();
            Set(spawner, "m_SpawnPointTrigger", new GameObject("Trigger"));
            spawner.DropRateItems = new[] { new WeaponPickupSpawner.DropRateInfo { PickupPrefab = ammo, DropPercentPerLevel = new AnimationCurve(new Keyframe(0, 1), new Keyframe(50, 1)) } };
            spawnerObject.SetActive(true);

            EchoSignalManager.Instance.EmitSignal("StartGame");
            EngineHost.RunFor(5.1f);

            AmmoPickupComp[] drops = Object.FindObjectsOfType<AmmoPickupComp>();
            Assert.Single(drops);
            Assert.Equal(1.25f, drops[0].transform.position.y, 3);
            Assert.Equal(50.0f + 100.0f * MathHelper.FeetToMeters, drops[0].transform.position.z, 1);
            NoExceptions();
        }

        [Fact]
        public void HealthAmmoAndTargetingPickupsActOnThePlayerOnce()
        {
            Watch("kActivateTAT");
            List<string> collected = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<HealthPickupComp>("HealthPickupCollected", p => collected.Add("health"));
            EchoSignalManager.Instance.SubscribeToSignal<AmmoPickupComp>("AmmoPickupCollected", p => collected.Add("ammo"));
            List<string> ammo = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<string, int>("kWeapAmmoUpdated", (c, n) => ammo.Add(c + " " + n));
            CarScript car = PlayerCar();
            HealthComp health = car.GetComponent<HealthComp>();
            EngineHost.Frame();
            health.Health = 50.0f;
            Collider player = car.GetComponent<Collider>();

            GameObject healthPickup = Object.Instantiate(BootScene.LevelMap.GetPrefab("Weapon Pickups", "HealthPickup"));
            GameObject ammoPickup = Object.Instantiate(BootScene.LevelMap.GetComponentInChildren<WeaponPickupSpawner>(true).DropRateItems[0].PickupPrefab);
            GameObject tatPickup = Object.Instantiate(BootScene.LevelMap.GetPrefab("Weapon Pickups", "TATPickup"));
            EngineHost.Frame();
            foreach (GameObject pickup in new[] { healthPickup, ammoPickup, tatPickup })
                foreach (MonoBehaviour comp in pickup.GetComponents<MonoBehaviour>())
                {
                    Call(comp, "OnTriggerEnter", player);
                    Call(comp, "OnTriggerEnter", player);
                }
            EngineHost.Frame();

            Assert.Equal(60.0f, health.Health, 3);
            Assert.Equal(new[] { "health", "ammo" }, collected);
            Assert.Equal(new[] { "homingWeapon 10" }, ammo);
            Assert.Equal(new[] { "kActivateTAT" }, m_signals);
            Assert.True(healthPickup == null && ammoPickup == null && tatPickup == null);
            NoExceptions();
        }

        // ---- health, meter, reticle ------------------------------------------------------------------------------

        [Fact]
        public void HealthCompTakesDamageDiesAndCreditsThePlayer()
        {
            List<string> killed = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", (go, p, r, t) => killed.Add(go.name + " " + p + " " + t));
            CarScript car = PlayerCar();
            GameObject enemy = Enemy(Vector3.zero, 10);
            HealthComp health = enemy.GetComponent<HealthComp>();
            EngineHost.Frame();

            health.TakeDamage(4, Vector3.zero, car.gameObject, "x");
            Assert.Equal(6.0f, health.Health, 3);
            health.TakeDamagePerSecond(2.0f, 1.0f, car.gameObject, "burn");
            EngineHost.RunFor(1.0f);
            Assert.InRange(health.Health, 3.9f, 4.1f);
            health.TakeDamage(10, Vector3.zero, car.gameObject, "x");
            EngineHost.Frame();

            Assert.Equal(new[] { "AiCarCar 25 x" }, killed);
            Assert.True(enemy == null);
            NoExceptions();
        }

        [Fact]
        public void KillTallyMarksTheNextKillOnTheRowItShows()
        {
            PlayerCar();
            m_hub.GameInfo.EnemyCount = 2;
            EnemyKillController controller = Hud().GetComponentInChildren<EnemyKillController>();
            EngineHost.Frame();
            GameObject ai = Enemy(Vector3.zero);
            ai.AddComponent<AiNavBrain>().enabled = false;

            EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>("PlayerDestroyedObj", ai, 25, false, "x");

            Assert.False(controller.m_enemies[0].gameObject.activeSelf);
            Assert.Equal(1, Get<int>(controller.m_enemies[1], "m_nextDeadChild"));
        }

        [Fact]
        public void SpecialMeterChargesByKillsAndTimeAndFiresTheNukeWhenFull()
        {
            Watch("SpecialFired");
            bool charged = false;
            EchoInputSignalManager.Instance.SubscribeToSignal("SpecialCharged", () => charged = true);
            CarScript car = PlayerCar();
            SpecialMeter meter = Hud().GetComponentInChildren<SpecialMeter>();
            EngineHost.Frame();
            GameObject fodder = Enemy(Vector3.zero, 10, "Fodder");

            EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>("PlayerDestroyedObj", fodder, 25, false, "x");
            Assert.InRange(meter.ChargePercent, 0.069f, 0.072f);
            EngineHost.RunFor(60.0f);
            Assert.Equal(1.0f, meter.ChargePercent);
            Assert.True(charged);

            GameObject nuke = Prefab("Nuke");
            nuke.AddComponent<Nuke>().enabled = false;
            Set(car.GetComponent<PlayerWeaponManager>(), "m_specialPrefab", nuke);
            SpecialWeaponManifest special = Weapon<SpecialWeaponManifest>("special", null);
            Set(special, "m_unlockLevel", 0);
            GameObject level = ((PrefabMap)m_hub.PrefabMap).gameObject;
            new GameObject("Drops", typeof(Rigidbody)).transform.SetParent(level.transform);
            level.transform.GetChild(0).gameObject.AddComponent<WeaponPickupSpawner>().DropRateItems = new WeaponPickupSpawner.DropRateInfo[0];
            Set(m_hub, "m_statsManager", new GameObject("Stats").AddComponent<StatsManager>());
            Assert.True(car.GetComponent<PlayerWeaponManager>().IsSpecialUnlocked);
            EchoInputSignalManager.Instance.EmitSignal("kShootSwipeUp");
            Assert.Equal(0.0f, meter.ChargePercent);
            Assert.Equal(new[] { "SpecialFired" }, m_signals);
        }

        [Fact]
        public void ReticleLocksOnStageByStageWithLineOfSight()
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            PlayerCar().gameObject.layer = LayerMask.NameToLayer("AiCar");
            GameObject target = Enemy(new Vector3(0, 0, 20));
            m_hub.Target = target;
            Reticle reticle = Hud().GetComponentInChildren<Reticle>();
            EngineHost.RunFor(1.1f);

            Assert.Same(Get<Sprite>(Get<System.Collections.IList>(reticle, "m_stages")[2], "sprite"), reticle.GetComponent<Image>().sprite);
            NoExceptions();
        }

        // ---- camera, movers, world bend, performance -------------------------------------------------------------

        [Fact]
        public void CameraShakesOnTheSignalAndSettlesBack()
        {
            GameObject cam = new GameObject("Cam");
            cam.transform.position = new Vector3(1, 2, 3);
            cam.AddComponent<CameraShaker>();
            EngineHost.Frame();

            EchoSignalManager.Instance.EmitSignal<string>("kShakeCamera", "0.5,0.25,0.015");
            EngineHost.Frames(3);
            Assert.NotEqual(new Vector3(1, 2, 3), cam.transform.position);
            EngineHost.RunFor(0.6f);
            Assert.Equal(1.0f, cam.transform.position.x, 3);
            Assert.Equal(2.0f, cam.transform.position.y, 3);
            NoExceptions();
        }

        [Fact]
        public void SplineMoverFollowsThePlayersZ()
        {
            CarScript car = PlayerCar();
            GameObject mover = new GameObject("Mover");
            mover.transform.position = new Vector3(5, 1, 10);
            mover.AddComponent<SplineMover>();
            EngineHost.Frame();

            car.transform.position = new Vector3(0, 0, 100);
            EngineHost.Frame();

            Assert.Equal(new Vector3(5, 1, 110), mover.transform.position);
        }

        [Fact]
        public void WorldBendSwingsBetweenItsLimits()
        {
            PlayerCar();
            VacuumShaders.CurvedWorld.CurvedWorld_Controller world = new GameObject("World").AddComponent<VacuumShaders.CurvedWorld.CurvedWorld_Controller>();
            BenderRTController bender = new GameObject("Bender").AddComponent<BenderRTController>();
            bender.MaxHill = 2;
            bender.MovingHillDelta = 1;
            List<float> hills = new List<float>();
            for (int i = 0; i < 7; i++)
            {
                EngineHost.Frame();
                hills.Add(world._V_CW_Bend_X);
            }
            Assert.Equal(new[] { 0f, 0f, 1f, 0f, -1f, -2f, -1f }, hills.ConvertAll(h => (float)System.Math.Round(h, 3)));
        }

        [Fact]
        public void PerformanceLevelSwitchesGatedObjectsOff()
        {
            GameObject perf = new GameObject("Perf");
            EchoPerformanceManager manager = perf.AddComponent<EchoPerformanceManager>();
            Set(m_hub, "m_performanceManager", manager);
            typeof(EchoPerformanceManager).GetProperty("CurrentDPL").SetValue(manager, EchoPerformanceManager.DevicePerformanceLevel.DPL_Medium);
            GameObject fancy = new GameObject("Fancy");
            fancy.SetActive(false);
            GameObjectDPLController gate = fancy.AddComponent<GameObjectDPLController>();
            Set(gate, "_EnableLevel", EchoPerformanceManager.DevicePerformanceLevel.DPL_High);
            fancy.SetActive(true);
            EngineHost.Frame();

            Assert.False(fancy.activeSelf);
        }
    }
}
