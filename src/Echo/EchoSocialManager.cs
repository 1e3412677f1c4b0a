/*
 * Sets up game-specific social features on top of VelvaLia.TaldevanSocialManager: one main
 * leaderboard and a fixed set of achievements, each addressed by a string key constant. Start
 * subscribes to the "SocialAuthenticated" signal, runs the base Start, then waits until the
 * inherited m_isAuthentiated flag turns true. When the signal fires, OnAuthenticated loads
 * friends, the main leaderboard and achievements once. At the end of a turn, a coroutine reads
 * lifetime totals from StatsManager and reports them as clamped 0..1 progress for 24 tiered
 * achievements. It reports one at a time, waiting while the inherited m_isAchievementReporting
 * flag is set.
 */
namespace Echo
{
	using UnityEngine;
	using System.Collections;

	/// <summary>
	/// Every leaderboard and achievement call goes through inherited helpers, passing one of the
	/// key constants below.
	/// </summary>
	public class EchoSocialManager : VelvaLia.TaldevanSocialManager
	{
		// =======================================================
		// $LEADERBOARD_ID_KEYS
		// =======================================================
		// Constant string variables used to reference leaderboards
		// MUST BE SET TO UNIQUE ID FROM ITUNES/GOOGLE CONNECT
		protected const string kLeaderboardMain = "LEADERBOARD_MAIN_ID";

		// =======================================================
		// $ACHIEVEMENT_ID_KEYS
		// =======================================================
		// Constant string variables used to reference achievements
		// MUST BE SET TO UNIQUE ID FROM ITUNES/GOOGLE CONNECT
		protected const string kAchievementTutorial = "ACHIEVEMENT_TUTORIAL_ID";
		/// <summary>
		/// The boss, enemy, fodder, mission, coin, ram, distance and duration families each have
		/// three tiers, numbered 1 to 3. The end-of-turn coroutine reports each tier against a
		/// threshold that rises with the tier number.
		/// </summary>
		protected const string kAchievementBossKills1 = "ACHIEVEMENT_BOSS_KILLS_1_ID";
		protected const string kAchievementBossKills2 = "ACHIEVEMENT_BOSS_KILLS_2_ID";
		protected const string kAchievementBossKills3 = "ACHIEVEMENT_BOSS_KILLS_3_ID";
		protected const string kAchievementEnemyKills1 = "ACHIEVEMENT_ENEMY_KILLS_1_ID";
		protected const string kAchievementEnemyKills2 = "ACHIEVEMENT_ENEMY_KILLS_2_ID";
		protected const string kAchievementEnemyKills3 = "ACHIEVEMENT_ENEMY_KILLS_3_ID";
		protected const string kAchievementFodderKills1 = "ACHIEVEMENT_FODDER_KILLS_1_ID";
		protected const string kAchievementFodderKills2 = "ACHIEVEMENT_FODDER_KILLS_2_ID";
		protected const string kAchievementFodderKills3 = "ACHIEVEMENT_FODDER_KILLS_3_ID";
		protected const string kAchievementMission1 = "ACHIEVEMENT_MISSION_1_ID";
		protected const string kAchievementMission2 = "ACHIEVEMENT_MISSION_2_ID";
		protected const string kAchievementMission3 = "ACHIEVEMENT_MISSION_3_ID";
		protected const string kAchievementCoinCollect1 = "ACHIEVEMENT_COIN_COLLECT_1_ID";
		protected const string kAchievementCoinCollect2 = "ACHIEVEMENT_COIN_COLLECT_2_ID";
		protected const string kAchievementCoinCollect3 = "ACHIEVEMENT_COIN_COLLECT_3_ID";
		protected const string kAchievementEnemyRams1 = "ACHIEVEMENT_ENEMY_RAMS_1_ID";
		protected const string kAchievementEnemyRams2 = "ACHIEVEMENT_ENEMY_RAMS_2_ID";
		protected const string kAchievementEnemyRams3 = "ACHIEVEMENT_ENEMY_RAMS_3_ID";
		protected const string kAchievementDistance1 = "ACHIEVEMENT_DISTANCE_1_ID";
		protected const string kAchievementDistance2 = "ACHIEVEMENT_DISTANCE_2_ID";
		protected const string kAchievementDistance3 = "ACHIEVEMENT_DISTANCE_3_ID";
		protected const string kAchievementDuration1 = "ACHIEVEMENT_DURATION_1_ID";
		protected const string kAchievementDuration2 = "ACHIEVEMENT_DURATION_2_ID";
		protected const string kAchievementDuration3 = "ACHIEVEMENT_DURATION_3_ID";
		protected const string kAchievementDeathByMine = "ACHIEVEMENT_DEATH_BY_MINE_ID";
		protected const string kAchievementWatchedCredits = "ACHIEVEMENT_WATCHED_CREDITS_ID";
		
		/// <summary>
		/// The coroutine does not finish until the inherited m_isAuthentiated flag is true, so
		/// anything yielding on it is held until authentication. If that flag never becomes true,
		/// it keeps waiting indefinitely.
		/// </summary>
		protected override IEnumerator Start()
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("EchoSocialManager Start()");
			}

			// Subscribing before running base.Start means a "SocialAuthenticated" signal raised
			// while base.Start runs still reaches OnAuthenticated.
			VelvaLia.TaldevanSignalManager.Instance.SubscribeToSignal( "SocialAuthenticated", OnAuthenticated );
			
			// call base Start()
			yield return StartCoroutine(base.Start());
			
			// wait for authentication
			while (m_isAuthentiated == false)
			{
				// Polls the flag once per frame rather than blocking, so other frame work
				// continues meanwhile.
				yield return null;
			}
		}
			
		protected void OnAuthenticated()
		{
			// The handler unsubscribes itself first, so a repeated "SocialAuthenticated" signal
			// does not trigger the three loads again.
			VelvaLia.TaldevanSignalManager.Instance.UnsubscribeToSignal( "SocialAuthenticated", OnAuthenticated );
			
			// These three loads only start after authentication, because this handler is only
			// reached through that signal.
			LoadFriendsList();
			LoadMainLeaderboard();
			LoadAchievements();
		}

		// =======================================================
		// $LEADERBOARD_MANIPULATION
		// =======================================================
		// Functions and member variables below are related to social manager leaderboards
		// Modify as needed

		public void ShowMainLeaderboard()
		{
			ShowLeaderboard( kLeaderboardMain );
		}
		
		protected void LoadMainLeaderboard()
		{
			LoadLeaderboard( kLeaderboardMain, 100 );
		}
		
		// Reports score to the current main leaderboard
		public void ReportMainLeaderboardScore(long highScore)
		{
			ReportLeaderboardScore( highScore, kLeaderboardMain );
		}
		
		public UnityEngine.SocialPlatforms.ILeaderboard GetMainLeaderboard()
		{
			return GetLeaderboard( kLeaderboardMain );
		}
		
		// =======================================================
		// $ACHIEVEMENT_REPORTING_FUNCS
		// =======================================================
		// Functions and member variables below deal with reporting achievement progress
		// Modify as needed

		public void ReportTutorialAchievementProgress()
		{
			// Progress 1.0 reports the achievement as fully complete. Unlike the end-of-turn
			// coroutine, this call does not wait on m_isAchievementReporting.
			ReportAchievementProgress( kAchievementTutorial, 1.0, false );
		}

		public void ReportEndOfTurnAchievementProgress()
		{
			// Returns to the caller at once; the reports are spread over later frames by the
			// coroutine.
			StartCoroutine( ReportEndOfTurnAchievementProgressEnumerator() );
		}

		protected IEnumerator ReportEndOfTurnAchievementProgressEnumerator()
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("EchoSocialManager ReportEndOfTurnAchievementProgressEnumerator: START");
			}

		    // The totals are read once, before any report goes out, so stat changes during the
		    // reporting loop are not reflected in this pass.
		    StatsManager localStatsManager = EchoServiceLocator.singleton.StatsManager;

			float totalBossKills = localStatsManager.GetIntItem( "TotalBossKills" );
			float totalEnemyKills = localStatsManager.GetIntItem( "TotalEnemyKills" );
			float totalFodderKills = localStatsManager.GetIntItem( "TotalFodderKills" );
			float totalCoinsCollected = localStatsManager.GetIntItem( "TotalCoinsCollected" );
			float totalEnemyRams = localStatsManager.GetIntItem( "TotalEnemyRams" );
			float totalMissionsCompleted = localStatsManager.GetIntItem( "TotalMissionsCompleted" );
			float totalDistanceTravelled = localStatsManager.GetFloatItem( "kTotalDist" );
			float totalTimeTravelled = localStatsManager.GetFloatItem( "kTotalTime" );
			
			// wait for call-backs
			int achIndex = 0;			
			// Each value of achIndex from 0 to 23 maps to exactly one case below. Adding or
			// removing an achievement means changing both this bound and the switch together.
			while (achIndex < 24)
			{
				// Before each report the loop waits, checking every 0.1 seconds, until the
				// previous report has cleared m_isAchievementReporting. Reports are therefore sent
				// one after another rather than all in the same frame.
				while (m_isAchievementReporting == true)
				{
					yield return new WaitForSeconds(0.1f);
				}

				switch (achIndex)
				{
					case 0:
						// Progress is total divided by the tier threshold, clamped to 0..1. With 5
						// boss kills, tier 1 gets 5/1 clamped to 1.0, tier 2 gets 5/10 = 0.5, and
						// tier 3 gets 5/100 = 0.05.
						ReportAchievementProgress( kAchievementBossKills1, Mathf.Clamp(totalBossKills / 1.0f, 0.0f, 1.0f), false );
						break;

					case 1:
						ReportAchievementProgress( kAchievementBossKills2, Mathf.Clamp(totalBossKills / 10.0f, 0.0f, 1.0f), false );
						break;

					case 2:
						ReportAchievementProgress( kAchievementBossKills3, Mathf.Clamp(totalBossKills / 100.0f, 0.0f, 1.0f), false );
						break;

					case 3:
						ReportAchievementProgress( kAchievementEnemyKills1, Mathf.Clamp(totalEnemyKills / 100.0f, 0.0f, 1.0f), false );
						break;

					case 4:
						ReportAchievementProgress( kAchievementEnemyKills2, Mathf.Clamp(totalEnemyKills / 1000.0f, 0.0f, 1.0f), false );
						break;

					case 5:
						ReportAchievementProgress( kAchievementEnemyKills3, Mathf.Clamp(totalEnemyKills / 10000.0f, 0.0f, 1.0f), false );
						break;

					case 6:
						ReportAchievementProgress( kAchievementFodderKills1, Mathf.Clamp(totalFodderKills / 1000.0f, 0.0f, 1.0f), false );
						break;

					case 7:
						ReportAchievementProgress( kAchievementFodderKills2, Mathf.Clamp(totalFodderKills / 10000.0f, 0.0f, 1.0f), false );
						break;

					case 8:
						ReportAchievementProgress( kAchievementFodderKills3, Mathf.Clamp(totalFodderKills / 100000.0f, 0.0f, 1.0f), false );
						break;

					case 9:
						ReportAchievementProgress( kAchievementCoinCollect1, Mathf.Clamp(totalCoinsCollected / 100.0f, 0.0f, 1.0f), false );
						break;

					case 10:
						ReportAchievementProgress( kAchievementCoinCollect2, Mathf.Clamp(totalCoinsCollected / 1000.0f, 0.0f, 1.0f), false );
						break;

					case 11:
						ReportAchievementProgress( kAchievementCoinCollect3, Mathf.Clamp(totalCoinsCollected / 10000.0f, 0.0f, 1.0f), false );
						break;

					case 12:
						ReportAchievementProgress( kAchievementEnemyRams1, Mathf.Clamp(totalEnemyRams / 100.0f, 0.0f, 1.0f), false );
						break;

					case 13:
						ReportAchievementProgress( kAchievementEnemyRams2, Mathf.Clamp(totalEnemyRams / 1000.0f, 0.0f, 1.0f), false );
						break;

					case 14:
						ReportAchievementProgress( kAchievementEnemyRams3, Mathf.Clamp(totalEnemyRams / 10000.0f, 0.0f, 1.0f), false );
						break;

					case 15:
						ReportAchievementProgress( kAchievementMission1, Mathf.Clamp(totalMissionsCompleted / 1.0f, 0.0f, 1.0f), false );
						break;

					case 16:
						ReportAchievementProgress( kAchievementMission2, Mathf.Clamp(totalMissionsCompleted / 15.0f, 0.0f, 1.0f), false );
						break;

					case 17:
						ReportAchievementProgress( kAchievementMission3, Mathf.Clamp(totalMissionsCompleted / 150.0f, 0.0f, 1.0f), false );
						break;

					case 18:
						// Distance uses the float total from "kTotalDist". For example, 2,500,000
						// gives 1.0 here, 0.25 for tier 2 and 0.025 for tier 3.
						ReportAchievementProgress( kAchievementDistance1, Mathf.Clamp(totalDistanceTravelled / 1000000.0f, 0.0f, 1.0f), false );
						break;

					case 19:
						ReportAchievementProgress( kAchievementDistance2, Mathf.Clamp(totalDistanceTravelled / 10000000.0f, 0.0f, 1.0f), false );
						break;

					case 20:
						ReportAchievementProgress( kAchievementDistance3, Mathf.Clamp(totalDistanceTravelled / 100000000.0f, 0.0f, 1.0f), false );
						break;

					case 21:
						// Duration uses the float total from "kTotalTime". For example, 9000 gives
						// 1.0 here, 0.5 for tier 2 and 0.1 for tier 3.
						ReportAchievementProgress( kAchievementDuration1, Mathf.Clamp(totalTimeTravelled / 3600.0f, 0.0f, 1.0f), false );
						break;

					case 22:
						ReportAchievementProgress( kAchievementDuration2, Mathf.Clamp(totalTimeTravelled / 18000.0f, 0.0f, 1.0f), false );
						break;

					case 23:
						ReportAchievementProgress( kAchievementDuration3, Mathf.Clamp(totalTimeTravelled / 90000.0f, 0.0f, 1.0f), false );
						break;
				}

				++achIndex;
			}

			if (Debug.isDebugBuild)
			{
				Debug.Log("EchoSocialManager ReportEndOfTurnAchievementProgressEnumerator: FINISH");
			}
		}

		public void ReportDeathByMineAchievementProgress()
		{
			// This one-off achievement is reported as complete immediately and does not wait on
			// other reports in progress.
			ReportAchievementProgress( kAchievementDeathByMine, 1.0, false );
		}

		public void ReportWatchedCreditsAchievementProgress()
		{
			ReportAchievementProgress( kAchievementWatchedCredits, 1.0, false );
		}
	}
}
