/*
 * Draws an immediate-mode debug page for tweaking the player's car at runtime. Initialize looks
 * the car up through the service locator and caches its health component, its child weapon
 * launchers and the names in the "Weapons" prefab category. CustomizedOnGUI retries that lookup on
 * each draw until a car is found, then shows swipe sensitivity, cheat toggles and XP stats.
 * FireManagerGUI edits one fire manager's subtype-specific settings and its list of managed shots,
 * and passes the selected shot to ManagedShotGUI, which edits the shot's projectile type, launcher
 * and tuning numbers. Numeric text fields use -1000 as a marker for an empty or unparseable entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Echo
{
	public class DebugMenuCarPage : DebugMenuPage
	{
		/// <summary>
		/// Width of the value label drawn between each pair of "&lt;&lt;" and "&gt;&gt;" buttons,
		/// so the arrows stay aligned as names change length.
		/// </summary>
		private const float kButtonSelectLabelWidth = 180.0f;

		/// <summary>
		/// Kept in a field because immediate-mode GUI rebuilds the page each frame; BeginScrollView
		/// returns the updated position, which must be fed back on the next frame.
		/// </summary>
		private Vector2 m_scrollPosition = Vector2.zero;

		private HealthComp m_healthComp;
		private CarScript m_carScript;
		private FireConfigManager m_fireConfigManager;
		/// <summary>
		/// Filled once in Initialize; these are the launchers ManagedShotGUI lets a shot cycle
		/// through, and the first entry is the default for new shots.
		/// </summary>
		private List<WeaponLauncher> m_weapLaunchers;
		/// <summary>
		/// Prefab names from the "Weapons" category, offered as projectile types; their order here
		/// sets the order in which "&lt;&lt;" and "&gt;&gt;" cycle through them.
		/// </summary>
		private List<string> m_projectileTypes;

		private int m_fireConfigIndex = 0;
		private int m_fireManagerIndex = 0;
		/// <summary>
		/// One selection index for managed shots, shared by whichever fire manager is being drawn,
		/// which is why FireManagerGUI clamps it first.
		/// </summary>
		private int m_managedShotIndex = 0;
		/// <summary>
		/// This and the launcher index are recomputed from the shot with IndexOf on each
		/// ManagedShotGUI call, so they only carry a value within one call.
		/// </summary>
		private int m_projectileTypeIndex = 0;
		private int m_weapLauncherIndex = 0;

		protected DebugMenuCarPage() {}

		public DebugMenuCarPage(DebugMenu debugMenu, string name)
			: base(debugMenu, name)
		{
			// Runs the lookup once up front; if the car does not exist yet, the draw callback
			// keeps retrying it.
			Initialize();
			CustomOnGUI = CustomizedOnGUI;
		}

		private void Initialize()
		{
			// Unity's overloaded null check also treats a destroyed car as null, so a car
			// destroyed later sends CustomizedOnGUI back into its retry branch.
			m_carScript = EchoServiceLocator.singleton.PlayerCar;

			if (m_carScript != null)
			{
				// GetComponentsInChildren includes the car's own GameObject and by default skips
				// inactive objects; launchers added after this call are not listed.
				m_weapLaunchers = m_carScript.GetComponentsInChildren<WeaponLauncher>().ToList();
				m_healthComp = m_carScript.GetComponent<HealthComp>();
				m_fireConfigManager = m_carScript.GetComponent<FireConfigManager>();
				m_projectileTypes = EchoServiceLocator.singleton.PrefabMap.GetNamesForCategory("Weapons");
			}
		}

		private void CustomizedOnGUI()
		{
			// Once the car is found, the health component is used without a check, so the car is
			// expected to carry a HealthComp.
			if(m_carScript == null)
			{
				GUILayout.Label("Player Car not found.");
				Initialize();
				return;
			}

			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

			GUILayout.BeginHorizontal();
			// The label shows the current value; the slider keeps it between 1 and 15 and writes
			// straight back to the static setting.
			GUILayout.Label(PlayerDyn.SwipeSensitivity.ToString(), GUILayout.Width(125.0f));
			PlayerDyn.SwipeSensitivity = GUILayout.HorizontalSlider(PlayerDyn.SwipeSensitivity, 1.0f, 15.0f);
			GUILayout.EndHorizontal();

			m_healthComp.GodMode = GUILayout.Toggle(m_healthComp.GodMode, "God Mode");
			m_carScript.KillerWeapons = GUILayout.Toggle(m_carScript.KillerWeapons, "Killer Weapons");
			m_carScript.InfiniteWeapons = GUILayout.Toggle(m_carScript.InfiniteWeapons, "Infinite Weapons");

			// XP values are read from the stats manager under these keys on each draw and are only
			// displayed, not edited.
			int currentLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
			int expPointsForLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpForLevel");

			GUILayout.Label("Current XP Level: " + currentLevel);
			GUILayout.Label("Current XP Points: " + expPointsForLevel);

			GUILayout.EndScrollView();
		}

		private void FireManagerGUI(FireManager fireManager)
		{
			// A null manager draws nothing at all.
			if(fireManager != null)
			{
				// The shot index is shared by every manager, so it is clamped to this one's shots.
				if(m_managedShotIndex >= fireManager.m_managedShots.Count)
				{
					m_managedShotIndex = 0;
				}

				// Settings and the shot selector appear only while at least one shot exists; the
				// add button below is shown either way.
				if(fireManager.m_managedShots.Count > 0)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label("Powerup Category");
					fireManager.m_powerupCategory = GUILayout.TextField(fireManager.m_powerupCategory);
					GUILayout.EndHorizontal();

					var doubleTapFireManager = fireManager as DoubleTapFireManager;
					if(doubleTapFireManager != null)
					{
						GUILayout.BeginHorizontal();
						GUILayout.Label("m_cooldown");
						// Marker pattern: a stored -1000 shows as an empty field, and anything
						// that fails to parse, including a cleared field, stores -1000 again.
						// Example: typing "0.5" stores 0.5; deleting it stores -1000 and the field
						// stays blank.
						string cooldownString = doubleTapFireManager.m_cooldown != -1000.0f ? doubleTapFireManager.m_cooldown.ToString() : string.Empty;
						cooldownString = GUILayout.TextField(cooldownString);
						float cooldown;
						if(float.TryParse(cooldownString, out cooldown))
						{
							doubleTapFireManager.m_cooldown = cooldown;
						}
						else
						{
							doubleTapFireManager.m_cooldown = -1000.0f;
						}
						GUILayout.EndHorizontal();
					}

					// Each subtype check runs on its own, so an object that is more than one of
					// these types shows every matching group of fields.
					var fixedRateFireManager = fireManager as FixedRateFireManager;
					if(fixedRateFireManager != null)
					{
						fixedRateFireManager.OnlyOnInputDown = GUILayout.Toggle(fixedRateFireManager.OnlyOnInputDown, "Only Fire On Input Down");
						GUILayout.BeginHorizontal();
						GUILayout.Label("Fire Interval");
						string fireIntervalString = fixedRateFireManager.FireInterval != -1000.0f ? fixedRateFireManager.FireInterval.ToString() : string.Empty;
						fireIntervalString = GUILayout.TextField(fireIntervalString);
						float fireInterval;
						if(float.TryParse(fireIntervalString, out fireInterval))
						{
							fixedRateFireManager.FireInterval = fireInterval;
						}
						else
						{
							fixedRateFireManager.FireInterval = -1000.0f;
						}
						GUILayout.EndHorizontal();
					}

					var burstFireManager = fireManager as BurstFireManager;
					if(burstFireManager != null)
					{
						burstFireManager.UseTapToShoot = GUILayout.Toggle(burstFireManager.UseTapToShoot, "Use Tap To Shoot");
						burstFireManager.UseSwipeUpToShoot = GUILayout.Toggle(burstFireManager.UseSwipeUpToShoot, "Use Swipe Up To Shoot");
						burstFireManager.UseSwipeDownToShoot = GUILayout.Toggle(burstFireManager.UseSwipeDownToShoot, "Use Swipe Down To Shoot");

						GUILayout.BeginHorizontal();
						GUILayout.Label("Projectiles Per Sec", GUILayout.Width(125.0f));
						// Integer fields follow the same -1000 marker rule, compared as an int.
						string projPerSecString = burstFireManager.ProjectilesPerSec != -1000 ? burstFireManager.ProjectilesPerSec.ToString() : string.Empty;
						projPerSecString = GUILayout.TextField(projPerSecString);
						int projPerSec;
						if(int.TryParse(projPerSecString, out projPerSec))
						{
							burstFireManager.ProjectilesPerSec = projPerSec;
						}
						else
						{
							burstFireManager.ProjectilesPerSec = -1000;
						}
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Projectiles Per Burst", GUILayout.Width(125.0f));
						string projPerBurstString = burstFireManager.ProjectilesPerBurst != -1000 ? burstFireManager.ProjectilesPerBurst.ToString() : string.Empty;
						projPerBurstString = GUILayout.TextField(projPerBurstString);
						int projPerBurst;
						if(int.TryParse(projPerBurstString, out projPerBurst))
						{
							burstFireManager.ProjectilesPerBurst = projPerBurst;
						}
						else
						{
							burstFireManager.ProjectilesPerBurst = -1000;
						}
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Burst Interval", GUILayout.Width(125.0f));
						string burstIntervalString = burstFireManager.BurstInterval != -1000.0f ? burstFireManager.BurstInterval.ToString() : string.Empty;
						burstIntervalString = GUILayout.TextField(burstIntervalString);
						float burstInterval;
						if(float.TryParse(burstIntervalString, out burstInterval))
						{
							// A changed interval resets the running timer as well, so it takes
							// effect on the next burst instead of after the old countdown.
							if(burstInterval != burstFireManager.BurstInterval)
							{
								burstFireManager.BurstTimer = burstInterval;
							}
							burstFireManager.BurstInterval = burstInterval;
						}
						else
						{
							burstFireManager.BurstInterval = -1000.0f;
						}
						GUILayout.EndHorizontal();

						if(doubleTapFireManager != null)
						{
							GUILayout.BeginHorizontal();
							GUILayout.Label("m_cooldown");
							string cooldownString = doubleTapFireManager.m_cooldown != -1000.0f ? doubleTapFireManager.m_cooldown.ToString() : string.Empty;
							cooldownString = GUILayout.TextField(cooldownString);
							float cooldown;
							if(float.TryParse(cooldownString, out cooldown))
							{
								doubleTapFireManager.m_cooldown = cooldown;
							}
							else
							{
								doubleTapFireManager.m_cooldown = -1000.0f;
							}
							GUILayout.EndHorizontal();
						}
					}

					GUILayout.BeginHorizontal();
					GUILayout.Label("Managed Shot", GUILayout.Width(125.0f));
					// With 3 shots, "<<" at index 0 wraps to 2, and ">>" at index 2 wraps to 0.
					if(GUILayout.Button("<<"))
					{
						--m_managedShotIndex;
						if(m_managedShotIndex < 0)
						{
							m_managedShotIndex = fireManager.m_managedShots.Count - 1;
						}
					}

					GUILayout.Label(m_managedShotIndex.ToString(), GUILayout.Width(kButtonSelectLabelWidth));
					if(GUILayout.Button(">>"))
					{
						++m_managedShotIndex;
						if(m_managedShotIndex >= fireManager.m_managedShots.Count)
						{
							m_managedShotIndex = 0;
						}
					}
					GUILayout.EndHorizontal();
				}

				GUILayout.BeginHorizontal();
				if(GUILayout.Button("Add Managed Shot"))
				{
					var newManagedShot = new ManagedShot();
					// Needs at least one cached launcher and one projectile type name; moving the
					// index to the end selects the new shot at once.
					newManagedShot.m_launcher = m_weapLaunchers[0];
					newManagedShot.m_projectileType = m_projectileTypes[0];
					fireManager.m_managedShots.Add(newManagedShot);
					m_managedShotIndex = fireManager.m_managedShots.Count - 1;
				}

				if(fireManager.m_managedShots.Count > 0 && GUILayout.Button("Remove Managed Shot"))
				{
					// The index goes back to 0 after removal; if that was the last shot, the Count
					// check below skips the shot editor.
					fireManager.m_managedShots.Remove(fireManager.m_managedShots[m_managedShotIndex]);
					m_managedShotIndex = 0;
				}
				GUILayout.EndHorizontal();

				if(fireManager.m_managedShots.Count > 0)
				{
					ManagedShotGUI(fireManager.m_managedShots[m_managedShotIndex]);
				}
			}
		}

		private void ManagedShotGUI(ManagedShot managedShot)
		{
			if(managedShot != null)
			{
				GUILayout.BeginHorizontal();
				// A shot with no projectile type takes the first name, so the IndexOf lookup below
				// can find it.
				if(string.IsNullOrEmpty(managedShot.m_projectileType) && m_projectileTypes.Count > 0)
				{
					managedShot.m_projectileType = m_projectileTypes[0];
				}

				// A name missing from the list gives -1, and the whole projectile-type row is left
				// out, so the shot's value is not touched.
				m_projectileTypeIndex = m_projectileTypes.IndexOf(managedShot.m_projectileType);
				if(m_projectileTypeIndex >= 0)
				{
					GUILayout.Label("Projectile Type", GUILayout.Width(125.0f));
					if(GUILayout.Button("<<"))
					{
						--m_projectileTypeIndex;
						if(m_projectileTypeIndex < 0)
						{
							m_projectileTypeIndex = m_projectileTypes.Count - 1;
						}
					}

					// A null entry in the name list is shown as a fixed placeholder text rather
					// than an empty label.
					var projTypeName = (m_projectileTypes[m_projectileTypeIndex] == null ? "NO DEF PROJ TYPES" : m_projectileTypes[m_projectileTypeIndex]);
					GUILayout.Label(projTypeName, GUILayout.Width(kButtonSelectLabelWidth));
					if(GUILayout.Button(">>"))
					{
						++m_projectileTypeIndex;
						if(m_projectileTypeIndex >= m_projectileTypes.Count)
						{
							m_projectileTypeIndex = 0;
						}
					}

					// Written back on every draw, so a click on either arrow takes effect in the
					// same frame.
					managedShot.m_projectileType = m_projectileTypes[m_projectileTypeIndex];
				}
				GUILayout.EndHorizontal();

				// A shot without a launcher takes the first of the car's launchers; with no
				// launchers the launcher row is skipped.
				if(managedShot.m_launcher == null && m_weapLaunchers.Count > 0)
				{
					managedShot.m_launcher = m_weapLaunchers[0];
				}

				if(managedShot.m_launcher != null && m_weapLaunchers.Count > 0)
				{
					GUILayout.BeginHorizontal();
					// A launcher not among the car's launchers gives -1 here; its own name is shown
					// and it is kept until "<<" or ">>" picks one of the car's.
					m_weapLauncherIndex = m_weapLaunchers.IndexOf(managedShot.m_launcher);
					GUILayout.Label("Weapon Launcher", GUILayout.Width(125.0f));

					if(GUILayout.Button("<<"))
					{
						// From -1 (launcher not in the list), "<<" gives -2 and wraps to the last
						// launcher, while ">>" gives 0, the first.
						--m_weapLauncherIndex;
						if(m_weapLauncherIndex < 0)
						{
							m_weapLauncherIndex = m_weapLaunchers.Count - 1;
						}
					}

					var weapLauncherName = m_weapLauncherIndex >= 0 ? m_weapLaunchers[m_weapLauncherIndex].name : managedShot.m_launcher.name;
					GUILayout.Label(weapLauncherName, GUILayout.Width(kButtonSelectLabelWidth));

					if(GUILayout.Button(">>"))
					{
						++m_weapLauncherIndex;
						if(m_weapLauncherIndex >= m_weapLaunchers.Count)
						{
							m_weapLauncherIndex = 0;
						}
					}

					if(m_weapLauncherIndex >= 0)
					{
						managedShot.m_launcher = m_weapLaunchers[m_weapLauncherIndex];
					}
					GUILayout.EndHorizontal();
				}

				GUILayout.BeginHorizontal();
				GUILayout.Label("Delay", GUILayout.Width(125.0f));
				// The same -1000 marker rule as the fire-manager fields applies to each of the
				// shot's numeric fields below.
				string delayString = managedShot.m_delay != -1000.0f ? managedShot.m_delay.ToString() : string.Empty;
				delayString = GUILayout.TextField(delayString);
				float delay;
				if(float.TryParse(delayString, out delay))
				{
					managedShot.m_delay = delay;
				}
				else
				{
					managedShot.m_delay = -1000.0f;
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("H Spread", GUILayout.Width(125.0f));
				string hSpreadString = managedShot.m_hSpread != -1000.0f ? managedShot.m_hSpread.ToString() : string.Empty;
				hSpreadString = GUILayout.TextField(hSpreadString);
				float hSpread;
				if(float.TryParse(hSpreadString, out hSpread))
				{
					managedShot.m_hSpread = hSpread;
				}
				else
				{
					managedShot.m_hSpread = -1000.0f;
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("V Spread", GUILayout.Width(125.0f));
				string vSpreadString = managedShot.m_vSpread != -1000.0f ? managedShot.m_vSpread.ToString() : string.Empty;
				vSpreadString = GUILayout.TextField(vSpreadString);
				float vSpread;
				if(float.TryParse(vSpreadString, out vSpread))
				{
					managedShot.m_vSpread = vSpread;
				}
				else
				{
					managedShot.m_vSpread = -1000.0f;
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("Pitch Smoother", GUILayout.Width(125.0f));
				string pitchSmootheringString = managedShot.m_pitchSmoother != -1000.0f ? managedShot.m_pitchSmoother.ToString() : string.Empty;
				pitchSmootheringString = GUILayout.TextField(pitchSmootheringString);
				float pitchSatmoothening;
				if(float.TryParse(pitchSmootheringString, out pitchSatmoothening))
				{
					managedShot.m_pitchSmoother = pitchSatmoothening;
				}
				else
				{
					managedShot.m_pitchSmoother = -1000.0f;
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("Heading Smoother", GUILayout.Width(125.0f));
				string headingSmootheringString = managedShot.m_headingSmoother != -1000.0f ? managedShot.m_headingSmoother.ToString() : string.Empty;
				headingSmootheringString = GUILayout.TextField(headingSmootheringString);
				float headingSatmoothening;
				if(float.TryParse(headingSmootheringString, out headingSatmoothening))
				{
					managedShot.m_headingSmoother = headingSatmoothening;
				}
				else
				{
					managedShot.m_headingSmoother = -1000.0f;
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("Homing Radius", GUILayout.Width(125.0f));
				string homingRadiusString = managedShot.m_homingRadius != -1000.0f ? managedShot.m_homingRadius.ToString() : string.Empty;
				homingRadiusString = GUILayout.TextField(homingRadiusString);
				float homingRadius;
				if(float.TryParse(homingRadiusString, out homingRadius))
				{
					managedShot.m_homingRadius = homingRadius;
				}
				else
				{
					managedShot.m_homingRadius = -1000.0f;
				}
				GUILayout.EndHorizontal();
			}
		}
	}
}
