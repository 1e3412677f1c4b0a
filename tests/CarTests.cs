/*
 * Checks the car and combat side of the booted start: driving and distance reports, projectile
 * damage with weapon levels and streaks, lob shells and their shockwaves, chain lightning, fire
 * managers, targeting mode, pickups, health, the special meter, the reticle, camera shake, spline
 * movers, world bend and performance gating. Most cases call Player, which boots the game and
 * stops the player car. Spawn then places objects from the level map and runs one frame before the
 * checks. m_hub holds the booted hub for the helpers, and m_signals collects the names that Watch
 * subscribes to. Private handlers such as OnTriggerEnter are driven through Call, and hidden
 * fields through Get and Set, so a renamed member fails these cases at run time rather than at
 * compile time.
 */
using System.Collections.Generic;
using Echo;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The car and combat jobs, through the start booted (StartTest.Boot): its player car, weapons, pickups, HUD,
    /// chase camera and the level map's cars and boss.
    /// </summary>
    public class CarTests : StartTest
    {
        /// <summary>
        /// Filled by Watch and by some cases' own subscriptions. Each case gets a new instance, so
        /// the list starts empty.
        /// </summary>
        readonly List<string> m_signals = new List<string>();
        /// <summary>
        /// Set by Player or by a direct Boot. Spawn reads the prefab factory from it, so one of
        /// those must run first.
        /// </summary>
        EchoServiceLocator m_hub;

        /// <summary>The start booted, its player car stopped.</summary>
        CarScript Player()
        {
            m_hub = Boot();
            // Speed 0 keeps the car still, so spawned targets stay where they were placed relative
            // to it during RunFor.
            m_hub.PlayerCar.Speed = 0.0f;
            return m_hub.PlayerCar;
        }

        /// <summary>An object of the level's map, after its first frame.</summary>
        GameObject Spawn(string category, string name, Vector3 pos)
        {
            // GetSpecific places the object at pos. The following frame lets its components start
            // before the caller uses them.
            GameObject go = m_hub.PrefabFactory.GetSpecific(category, name, pos);
            EngineHost.Frame();
            return go;
        }

        GameObject Chaser(Vector3 pos) { return Spawn("AI Chasers", "Chaser", pos); }

        static HealthComp Health(GameObject go) { return go.GetComponent<HealthComp>(); }

        void Watch(string signal) { EchoSignalManager.Instance.SubscribeToSignal(signal, () => m_signals.Add(signal)); }

        static void NoExceptions() { Assert.Empty(EngineHost.Exceptions); }

        static Transform Hud() { return UIManager.singleton.ShowDialog("GameHud").transform; }

        // ---- car and weapons -------------------------------------------------------------------------------------

        [Fact]
        public void PlayerCarDrivesForwardReportsDistanceAndKeepsPlayerZ()
        {
            CarScript car = Player();
            CarScript traffic = Spawn("Fodder Cars", "Sedan", new Vector3(6, 0, 10)).GetComponent<CarScript>();
            // moved starts at the start z, so adding every kPlayerMovedForward distance should end
            // exactly at the car's final z.
            float start = car.transform.position.z, moved = start;
            EchoSignalManager.Instance.SubscribeToSignal<float>("kPlayerMovedForward", d => moved += d);
            car.Speed = 60.0f;
            traffic.Speed = 30.0f;
            traffic.SetTargetSpeed(40.0f);

            EngineHost.RunFor(1.0f);

            // 60 units per second for one second; the upper bound leaves room for frame timing.
            Assert.InRange(car.transform.position.z - start, 60.0f, 61.0f);
            Assert.Equal(car.transform.position.z, moved, 3);
            // PlayerZ holds the car's z truncated to an int.
            Assert.Equal((int)car.transform.position.z, m_hub.GameInfo.PlayerZ);
            // SetTargetSpeed brings the traffic car from 30 to 40 within the second.
            Assert.InRange(traffic.Speed, 39.9f, 40.1f);
            NoExceptions();
        }

        [Fact]
        public void ProjectileHitsWithTheWeaponsModifierAndStreak()
        {
            EchoSignalManager.Instance.SubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", (p, from, to) => m_signals.Add(to.name));
            CarScript car = Player();
            WeaponLauncher launcher = car.GetComponentInChildren<WeaponLauncher>();
            m_hub.GameInfo.SetWeaponLevel("homingWeapon", 1);
            car.SetWeaponLevel(0, 2);                          // the car's front weapons upgraded by 20%
            GameObject enemy = Spawn("AI Behemoths", "Behemoth", new Vector3(0, 0, 12));

            // A Behemoth starts at 150. The first hit takes 37.5 and leaves 112.5; the second
            // takes 41.25 and leaves 71.25.
            launcher.Shoot("homingWeapon", 0);
            EngineHost.RunFor(0.5f);
            Assert.Equal(112.5f, Health(enemy).Health, 3);   // 25 x 1.2 x 1.25, first hit of the streak
            launcher.Shoot("homingWeapon", 0);
            EngineHost.RunFor(0.5f);
            Assert.Equal(71.25f, Health(enemy).Health, 3);   // 25 x 1.2 x 1.25 x 1.1 on the second hit in a row

            Assert.Equal(new[] { "Behemoth(Clone)", "Behemoth(Clone)" }, m_signals);
            // Both projectiles are gone once they hit, so none is left in the scene.
            Assert.Null(Object.FindObjectOfType<Projectile>());
            NoExceptions();
        }

        [Fact]
        public void PlayerBulletsTakeThePlayersTint()
        {
            CarScript car = Player();
            // The tint is written into PlayerDyn by reflection, and the fired shot's material
            // _Color is expected to take it.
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
            CarScript car = Player();
            // The shell comes from the lob weapon's level 0 upgrade and is placed on the direct
            // target. Car is set so its hits count as the player's.
            GameObject shell = BootScene.WeaponManifests.Find(w => w.Id == "lobWeapon").GetUpgradeLevel(0).VisualPrefab;
            GameObject direct = Spawn("AI Behemoths", "Behemoth", new Vector3(0, 0, 20));
            GameObject near = Spawn("AI Behemoths", "Behemoth", new Vector3(2, 0, 20));
            GameObject far = Spawn("AI Behemoths", "Behemoth", new Vector3(0, 0, 29));
            GameObject lob = Object.Instantiate(shell, direct.transform.position, Quaternion.identity);
            lob.GetComponent<LobProjectile>().Car = car;

            // Calling OnTriggerEnter directly stands in place of a physics contact. The shell is
            // destroyed, and its shockwave runs through the following second.
            Call(lob.GetComponent<LobProjectile>(), "OnTriggerEnter", direct.GetComponent<Collider>());
            EngineHost.RunFor(1.0f);

            // From 150, the direct target loses 100 in all.
            Assert.Equal(50.0f, Health(direct).Health, 3);
            Assert.True(lob == null);
            // the shockwave's 100 falls off from its centre to nothing at its full radius of 15
            Assert.Equal(150.0f - 100.0f * 13.0f / 15.0f, Health(near).Health, 2);
            // far is 9 units from the centre on z, so 100 × 6/15 = 40 leaves 110. near is 2 units
            // away, so 100 × 13/15 ≈ 86.67 leaves about 63.33.
            Assert.Equal(150.0f - 100.0f * 6.0f / 15.0f, Health(far).Health, 2);
            Assert.Null(Object.FindObjectOfType<Shockwave>());
            NoExceptions();
        }

        [Fact]
        public void ChainLightningStunsAndDamagesTheChainUntilItsTimeRunsOut()
        {
            List<float> ammo = new List<float>();
            EchoSignalManager.Instance.SubscribeToSignal<string, float>("WeapAmmoPercentUpdated", (id, pct) => ammo.Add(pct));
            Player();
            GameObject first = Chaser(new Vector3(0, 0, 10));
            GameObject second = Chaser(new Vector3(3, 0, 25));
            GameObject outOfReach = Chaser(new Vector3(0, 0, 70));
            // The chasers are added to the spawner's AiCars by hand. The chain is then expected to
            // reach the two near ones and not the one 70 units ahead.
            m_hub.AiSpawner.AiCars.AddRange(new[] { first, second, outOfReach });

            EchoInputSignalManager.Instance.EmitSignal("ShootTap");           // no lightning ammo yet
            EngineHost.Frame();
            Assert.Null(Object.FindObjectOfType<LightningProjectile>());
            // One round of lightning ammo, so the second tap has something to fire.
            EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", "lightningWeapon", "lightningWeapon", 1);
            EchoInputSignalManager.Instance.EmitSignal("ShootTap");
            EngineHost.RunFor(0.5f);

            Assert.NotNull(Object.FindObjectOfType<LightningProjectile>());
            // Chasers start at 40, and each one in the chain loses about 5 within the first half
            // second.
            Assert.InRange(Health(first).Health, 34.0f, 36.0f);
            Assert.InRange(Health(second).Health, 34.0f, 36.0f);
            Assert.Equal(40.0f, Health(outOfReach).Health);

            // After another 2.6 seconds, 3.1 in all, the projectile is gone and the last ammo
            // percentage reported is about zero.
            EngineHost.RunFor(2.6f);
            Assert.Null(Object.FindObjectOfType<LightningProjectile>());
            Assert.InRange(ammo[ammo.Count - 1], -0.05f, 0.02f);
            NoExceptions();
        }

        [Fact]
        public void FireConfigManagerMountsTheFireManagersAndTheyFireThroughTheLaunchers()
        {
            List<string> ammoUpdates = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<string, int>("kWeapAmmoUpdated", (c, n) => ammoUpdates.Add(c + " " + n));
            List<int> ammoChanges = new List<int>();
            EchoSignalManager.Instance.SubscribeToSignal<int>("kAddWeapAmmo", n => ammoChanges.Add(n));
            CarScript car = Player();

            // Holding input keeps the front gun firing, and 0.6 seconds covers three shots.
            EchoInputSignalManager.Instance.EmitSignal("InputBegan", 0);
            EngineHost.RunFor(0.6f);                                      // the gun fires at 0, 0.25 and 0.5
            EchoInputSignalManager.Instance.EmitSignal("InputEnded", 0);
            Assert.Equal(3, Object.FindObjectsOfType<Projectile>().Length);

            EchoInputSignalManager.Instance.EmitSignal("ShootTap");           // no missiles held: nothing
            // Two homing rounds are given. The next tap spends one round, which launches three
            // projectiles.
            EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", "homingWeapon", "homingWeapon", 2);
            EchoInputSignalManager.Instance.EmitSignal("ShootTap");
            EngineHost.RunFor(0.5f);
            Projectile[] shots = System.Array.FindAll(Object.FindObjectsOfType<Projectile>(), p => p.WeaponId == "homingWeapon");
            Assert.Equal(3, shots.Length);
            Assert.Equal(car.GetComponentInChildren<WeaponLauncher>().gameObject, shots[0].Launcher);
            // The ammo count is reported as 2 after the grant and 1 after the tap. kAddWeapAmmo
            // reports the change itself, +2 then -1.
            Assert.Equal(new[] { "homingWeapon 2", "homingWeapon 1" }, ammoUpdates);
            Assert.Equal(new[] { 2, -1 }, ammoChanges);
            NoExceptions();
        }

        [Fact]
        public void AiBurstFireManagerAutoFiresAndClearsDelayedShots()
        {
            Player();
            BurstFireManager burst = Chaser(new Vector3(0, 0, 30)).GetComponent<BurstFireManager>();
            burst.enabled = true;
            // With AutoFire off, only the manual Shoot fires. At 2 per second, its rounds come 0.5
            // seconds apart.
            burst.AutoFire = false;
            burst.ProjectilesPerSec = 2;

            burst.Shoot();
            EngineHost.RunFor(0.6f);                                      // rounds at 0 and 0.5 of the burst of 3
            ParticleSystem flash = burst.GetComponentInChildren<WeaponLauncher>().GetComponentInChildren<ParticleSystem>();
            Assert.True(flash.isPlaying);
            // ClearDelayedShots drops the burst's pending third round and stops the muzzle flash,
            // so the count stays at two.
            burst.ClearDelayedShots();
            EngineHost.RunFor(1.0f);
            Assert.Equal(2, Object.FindObjectsOfType<Projectile>().Length);
            Assert.False(flash.isPlaying);

            // The timer is set to 0.1 against an interval of 10, so one automatic single-round
            // burst comes within the next 0.2 seconds, making three projectiles.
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
            CarScript player = Player();
            GameObject boss = Spawn("Bosses", "BossCream", new Vector3(0, 0, 40));
            // Opening the rear doors drops the cones, which are then found as StaticProjectile
            // objects.
            boss.GetComponent<BossCreamAiBrain>().OnRearDoorsOpen();
            StaticProjectile[] cones = Object.FindObjectsOfType<StaticProjectile>();

            // A cone touching its own boss does no damage and stays in the scene.
            Call(cones[0], "OnTriggerEnter", boss.GetComponent<Collider>());
            EngineHost.Frame();
            Assert.True(cones[0] != null);
            // Every cone hits the player, who ends at 70 while the boss stays at 1000.
            foreach (StaticProjectile cone in cones)
                Call(cone, "OnTriggerEnter", player.GetComponent<Collider>());
            EngineHost.Frame();

            Assert.Equal(1000.0f, Health(boss).Health);
            Assert.Equal(70.0f, Health(player.gameObject).Health);
            Assert.True(cones[0] == null);
            // cones that hit a car before landing count as done, so the rear doors close
            Assert.True(boss.GetComponent<Animator>().GetBool("BackDoorClose"));
            NoExceptions();
        }

        // ---- targeting mode --------------------------------------------------------------------------------------

        [Fact]
        public void TargetingModeAssignsMissilesToBossMountsAndFiresThemOnExit()
        {
            // Subscribed before Boot so the later kDeactivateTAT is caught.
            Watch("kDeactivateTAT");
            m_hub = Boot();
            Trigger("Play Game");
            TATUIManager ui = Hud().GetComponentInChildren<TATUIManager>();
            TATButtonScript activate = Get<TATButtonScript>(ui, "m_tatActivateButtonScript");
            TATNextButtonScript next = Get<TATNextButtonScript>(ui, "m_tatNextButtonScript");
            TATSelectButtonScript select = Get<TATSelectButtonScript>(ui, "m_tatSelectButtonScript");
            // The boss is spawned 40 units ahead of the player. Its WeaponLauncher children are
            // the mounts that next and select work through.
            WeaponLauncher[] mounts = m_hub.PrefabFactory.GetSpecific("Bosses", "BossCream", m_hub.PlayerCar.transform.position + Vector3.forward * 40f).GetComponentsInChildren<WeaponLauncher>();
            TATFireManager live = m_hub.PlayerCar.GetComponentInChildren<TATFireManager>();
            BenderRTController bender = Camera.main.GetComponent<BenderRTController>();
            Camera gameCamera = Camera.main;
            // With the null inserted at index 1, the car's shot list holds five entries.
            live.m_managedShots.Insert(1, null);                  // an empty entry among the car's four shots

            // Activation starts in BLEND_IN and reaches INTERACT within 1.5 seconds, with time
            // stopped and the bender switched off.
            EchoSignalManager.Instance.EmitSignal("kActivateTAT");
            Assert.Equal(TATState.BLEND_IN, Get<TATState>(live, "m_state"));
            EngineHost.RunFor(1.5f);
            Assert.Equal(TATState.INTERACT, Get<TATState>(live, "m_state"));
            Assert.Equal(0.0f, Time.timeScale, 2);
            Assert.False(bender.enabled);

            // Two selects assign two shots to the first mount ("x2"). next moves to the second
            // mount, 1.2 seconds pass, and two more selects leave 0 remaining.
            select.OnPressed();
            select.OnPressed();
            Assert.Equal("x2", Get<Text>(ui, "m_tatAssignedText").text);
            next.OnPressed();
            EngineHost.RunFor(1.2f);
            select.OnPressed();
            select.OnPressed();
            Assert.Equal("0", Get<Text>(ui, "m_tatRemainingText").text);
            activate.OnPressed();
            EngineHost.Frame();

            // the first mount's second shot is the empty entry; the second mount still gets both of its shots
            List<Projectile> shots = new List<Projectile>(Object.FindObjectsOfType<Projectile>());
            // The first mount got entries 0 and 1, but entry 1 is the null, so only one projectile
            // targets it.
            Assert.Single(shots, p => Get<GameObject>(p, "m_target") == mounts[0].gameObject);
            Assert.Equal(2, shots.FindAll(p => Get<GameObject>(p, "m_target") == mounts[1].gameObject).Count);
            // Blending out ends in DISABLED, with time back at 1, the bender on and kDeactivateTAT
            // emitted.
            EngineHost.RunFor(1.5f);
            Assert.Equal(TATState.DISABLED, Get<TATState>(live, "m_state"));
            Assert.Equal(1.0f, Time.timeScale, 2);
            Assert.True(bender.enabled);
            Assert.Contains("kDeactivateTAT", m_signals);

            // a new session, its fire manager switched off while it shows the boss: the game camera, bend and time come back
            EchoSignalManager.Instance.EmitSignal("kActivateTAT");
            EngineHost.RunFor(1.5f);
            Assert.Equal(TATState.INTERACT, Get<TATState>(live, "m_state"));
            // The bend in use during INTERACT should still be the controller's bend once the fire
            // manager is disabled.
            Vector3 bend = Get<Vector3>(live, "m_worldBend");
            live.enabled = false;
            Assert.True(gameCamera.enabled);
            Assert.True(bender.enabled);
            Assert.Equal(bend, VacuumShaders.CurvedWorld.CurvedWorld_Controller.get.GetBend());
            EngineHost.RunFor(1.5f);
            Assert.Equal(1.0f, Time.timeScale, 2);
            NoExceptions();
        }

        // ---- pickups ---------------------------------------------------------------------------------------------

        [Fact]
        public void PickupSpawnerDropsAPickupAheadOfThePlayer()
        {
            m_hub = Boot();
            // The HUD dialog is shown before play starts, ahead of the pickup drop.
            Hud();
            Trigger("Play Game");
            EngineHost.Frames(2);
            CarScript car = m_hub.PlayerCar;
            car.Speed = 0.0f;
            // The drop is looked for in the two frames after CompleteGameFTUE. It should be a
            // single ammo pickup 1.25 up, 100 feet ahead of the car converted to metres.
            m_hub.FTUEManager.CompleteGameFTUE();
            EngineHost.Frames(2);

            AmmoPickupComp[] drops = Object.FindObjectsOfType<AmmoPickupComp>();
            Assert.Single(drops);
            Assert.Equal(1.25f, drops[0].transform.position.y, 3);
            Assert.Equal(car.transform.position.z + 100.0f * MathHelper.FeetToMeters, drops[0].transform.position.z, 1);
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
            CarScript car = Player();
            HealthComp health = car.GetComponent<HealthComp>();
            health.Health = 50.0f;
            Collider player = car.GetComponent<Collider>();

            GameObject healthPickup = Spawn("Weapon Pickups", "HealthPickup", Vector3.zero);
            // The ammo pickup is built from the first drop item of the level's
            // WeaponPickupSpawner.
            GameObject ammoPickup = Object.Instantiate(Object.FindObjectOfType<WeaponPickupSpawner>().DropRateItems[0].PickupPrefab);
            GameObject tatPickup = Spawn("Weapon Pickups", "TATPickup", Vector3.zero);
            // Every pickup component gets two enter calls. Health still rises only once, by 10
            // from 50 to 60; ammo adds 10 homing once; kActivateTAT fires once; and all three
            // pickups are destroyed.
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
            CarScript car = Player();
            GameObject enemy = Chaser(new Vector3(0, 0, 30));
            HealthComp health = Health(enemy);

            // The chaser starts at 40. A hit of 4 leaves 36, 2 per second for one second leaves
            // about 34, and a hit of 40 kills it.
            health.TakeDamage(4, Vector3.zero, car.gameObject, "x");
            Assert.Equal(36.0f, health.Health, 3);
            health.TakeDamagePerSecond(2.0f, 1.0f, car.gameObject, "burn");
            EngineHost.RunFor(1.0f);
            Assert.InRange(health.Health, 33.9f, 34.1f);
            health.TakeDamage(40, Vector3.zero, car.gameObject, "x");
            EngineHost.Frame();

            // The kill credits the player with 25 points, and the last hit's type "x" is reported.
            Assert.Equal(new[] { "Chaser(Clone) 25 x" }, killed);
            Assert.True(enemy == null);
            NoExceptions();
        }

        [Fact]
        public void SpecialMeterChargesByKillsAndTimeAndFiresTheNukeWhenFull()
        {
            Watch("SpecialFired");
            bool charged = false;
            EchoInputSignalManager.Instance.SubscribeToSignal("SpecialCharged", () => charged = true);
            Player();
            SpecialMeter meter = Hud().GetComponentInChildren<SpecialMeter>();
            EngineHost.Frame();
            // The meter is zeroed after a frame so that no charge from boot counts.
            meter.ChargePercent = 0.0f;

            // One kill worth 25 points adds about 0.07 charge.
            EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>("PlayerDestroyedObj", Spawn("Fodder Cars", "Sedan", Vector3.zero), 25, false, "x");
            Assert.InRange(meter.ChargePercent, 0.069f, 0.072f);
            // From 0.98, time alone fills the meter to exactly 1 within 1.3 seconds, and
            // SpecialCharged arrives on the input signal manager.
            meter.ChargePercent = 0.98f;
            EngineHost.RunFor(1.3f);
            Assert.Equal(1.0f, meter.ChargePercent);
            Assert.True(charged);

            // Experience level 3 is set before the swipe. The swipe then fires the special and
            // empties the meter.
            m_hub.StatsManager.SetIntItem(StatsManager.kExpLevel, 3);
            EchoInputSignalManager.Instance.EmitSignal("kShootSwipeUp");
            Assert.Equal(0.0f, meter.ChargePercent);
            Assert.Equal(new[] { "SpecialFired" }, m_signals);
        }

        [Fact]
        public void ReticleLocksOnStageByStageWithLineOfSight()
        {
            Player();
            GameObject chaser = Chaser(new Vector3(0, 0, 20));
            GameObject unseen = Spawn("Fodder Cars", "Sedan", new Vector3(0, 0, 30));  // not an AI car: never in sight
            m_hub.Target = chaser;
            Reticle reticle = Hud().GetComponentInChildren<Reticle>();
            System.Collections.IList stages = Get<System.Collections.IList>(reticle, "m_stages");
            // Stage 2's duration is set to 1, so 1.1 seconds in sight shows the last stage's
            // sprite.
            Set(stages[2], "duration", 1.0f);
            Image image = reticle.GetComponent<Image>();
            EngineHost.RunFor(1.1f);
            Assert.Same(Get<Sprite>(stages[2], "sprite"), image.sprite);

            // sight lost: the last stage's 0.1 unwinds, then the middle stage's own 0.5
            m_hub.Target = unseen;
            // 0.85 seconds covers the 0.1 and 0.5 unwinds mentioned above, so the sprite is back
            // at stage 0.
            EngineHost.RunFor(0.85f);
            Assert.Same(Get<Sprite>(stages[0], "sprite"), image.sprite);

            // a target behind the camera hides the reticle until one is in front again
            m_hub.Target = Chaser(new Vector3(0, 0, -40));
            // One frame with the target behind the camera is enough to hide the image, and one
            // frame with the chaser ahead shows it again.
            EngineHost.Frame();
            Assert.False(image.enabled);
            m_hub.Target = chaser;
            EngineHost.Frame();
            Assert.True(image.enabled);
            NoExceptions();
        }

        // ---- camera, movers, world bend, performance -------------------------------------------------------------

        [Fact]
        public void CameraShakesOnTheSignalAndSettlesBack()
        {
            Player();
            Transform cam = Camera.main.transform;
            EngineHost.Frame();
            Vector3 rest = cam.position;

            // Shake parameters arrive as one comma-separated string, the same form that
            // CameraMgr.StartShake emits.
            EchoSignalManager.Instance.EmitSignal<string>("kShakeCamera", "0.5,0.25,0.015");
            EngineHost.Frames(3);
            Assert.NotEqual(rest, cam.position);
            // By 0.6 seconds later, x and y are back at rest; only those two axes are compared.
            EngineHost.RunFor(0.6f);
            Assert.Equal(rest.x, cam.position.x, 3);
            Assert.Equal(rest.y, cam.position.y, 3);
            NoExceptions();
        }

        [Fact]
        public void SplineMoverFollowsThePlayersZ()
        {
            CarScript car = Player();
            // The mover starts at z 10. Moving the car forward by 100 moves it to 110, with x and
            // y unchanged.
            GameObject mover = Spawn("Enemy Heli Splines", "FlyBy", new Vector3(5, 1, 10));

            car.transform.position = new Vector3(0, 0, 100);
            EngineHost.Frame();

            Assert.Equal(new Vector3(5, 1, 110), mover.transform.position);
        }

        [Fact]
        public void WorldBendSwingsBetweenItsLimits()
        {
            Player();
            BenderRTController bender = Camera.main.GetComponent<BenderRTController>();
            // A delta of 1 moves the bend by 1 each frame, as the recorded values show.
            bender.MovingHillDelta = 1;
            List<float> hills = new List<float>();
            for (int i = 0; i < 9; i++)
            {
                EngineHost.Frame();
                hills.Add((float)System.Math.Round(VacuumShaders.CurvedWorld.CurvedWorld_Controller.get._V_CW_Bend_X, 3));
            }
            // from 0.05 after the boot's frames, turning back once past +-2
            Assert.Equal(new[] { 1.05f, 2.05f, 1.05f, 0.05f, -0.95f, -1.95f, -2.95f, -1.95f, -0.95f }, hills);
        }

        [Fact]
        public void PerformanceLevelSwitchesGatedObjectsOff()
        {
            Player();
            // CurrentDPL is set to Medium by reflection, while the object asks for High.
            typeof(EchoPerformanceManager).GetProperty("CurrentDPL").SetValue(m_hub.PerformanceManager, EchoPerformanceManager.DevicePerformanceLevel.DPL_Medium);
            GameObject fancy = new GameObject("Fancy");
            // Kept inactive while the controller is added and its field set, so the controller
            // only starts once the object is switched back on. The frame after that switches the
            // object off.
            fancy.SetActive(false);
            Set(fancy.AddComponent<GameObjectDPLController>(), "_EnableLevel", EchoPerformanceManager.DevicePerformanceLevel.DPL_High);
            fancy.SetActive(true);
            EngineHost.Frame();

            Assert.False(fancy.activeSelf);
        }
    }
}
