/*
 * Wraps Unity's Social API on the Google Play Games platform. Start activates the platform,
 * creates the leaderboard and profile caches, and begins authentication, whose callback sets
 * m_isAuthentiated and emits "SocialAuthenticated". The loading and reporting calls check that
 * flag and do nothing until it is true. LoadLeaderboard caches one ILeaderboard per board name,
 * and once its scores arrive LoadUserProfilesForLeaderboard stores the scoring users' profiles for
 * GetUserName to read. ReportLeaderboardScore only reports to boards already in that cache, so
 * LoadLeaderboard must run for a board first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace VelvaLia
{
	public class TaldevanSocialManager : MonoBehaviour
	{
		/// <summary>
		/// Set only by the authentication callback in Start; false until that callback reports
		/// success.
		/// </summary>
		protected bool m_isAuthentiated = false;
		/// <summary>
		/// Keyed by board name; LoadLeaderboard adds entries and nothing here removes them.
		/// </summary>
		protected Dictionary<string, ILeaderboard> m_leaderboards;
		/// <summary>
		/// Keyed by user id; a later profile with the same id replaces the earlier one.
		/// </summary>
		protected Dictionary<string, IUserProfile> m_userProfiles;
		
		/// <summary>
		/// True from the start of an achievement report until its callback runs; nothing here reads
		/// it.
		/// </summary>
		protected bool m_isAchievementReporting = false;
		
		/// <summary>
		/// Authentication finishes later through its callback, so this coroutine yields one frame
		/// and ends without waiting for the result.
		/// </summary>
		protected virtual IEnumerator Start()
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("TaldevanSocialManager Start()");
			}
			
			// GooglePlayGames
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			GooglePlayGames.PlayGamesPlatform.Activate();

			// Created before authentication starts, so both caches exist by the time
			// m_isAuthentiated can become true.
			m_leaderboards = new Dictionary<string, ILeaderboard>();
			m_userProfiles = new Dictionary<string, IUserProfile>();
			
			Social.localUser.Authenticate((bool success) => {
					if (success)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("TaldevanSocialManager Authenticate() Success: local user is " + Social.localUser.userName + ", " + Social.localUser.id);
						}

						// The flag is set before the signal so that listeners can call the load
						// methods straight away.
						m_isAuthentiated = true;
						
						// Send out the signal that we authenticated.
						TaldevanSignalManager.Instance.EmitSignal("SocialAuthenticated");
					}
					else
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("TaldevanSocialManager Authenticate() Failed");
						}
						
						// A failed attempt leaves every authentication-gated call below as a
						// no-op.
						m_isAuthentiated = false;
					}
			});

			yield return null;
		}
		
		protected void LoadFriendsList()
		{
			if (m_isAuthentiated)
			{
				// The friends are only logged in debug builds; nothing is stored here.
				Social.localUser.LoadFriends((bool success) => {
					
					if (success)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("TaldevanSocialManager LoadFriendsList() Received " + Social.localUser.friends.Length + " friends");
							foreach (IUserProfile friend in Social.localUser.friends)
							{
								Debug.Log(friend);
							}
						}
					}
					else
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("TaldevanSocialManager LoadFriendsList() Failed");
						}
					}
				});
			}
		}
		
		// Passthrough
		protected void ShowLeaderboard(string boardName)
		{
			// The name is passed straight to Play Games as the leaderboard id, with no
			// authentication check.
			GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(boardName);
		}
		
		protected void LoadLeaderboard(string boardName, int count)
		{
			if (!m_isAuthentiated || m_leaderboards == null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("TaldevanSocialManager LoadLeaderboard(" + boardName + ") Not ready");
				}
				
				return;
			}

			if (Debug.isDebugBuild)
			{
				Debug.Log("TaldevanSocialManager LoadLeaderboard(" + boardName + ")");
			}

			// A board's range is fixed by its first call: LoadLeaderboard("x", 10) followed by
			// LoadLeaderboard("x", 50) still loads ranks 1 to 10.
			if (!(m_leaderboards.ContainsKey(boardName)))
			{
				// Add a new leaderboard to our cache
				ILeaderboard board = Social.CreateLeaderboard();
				board.id = boardName;
				board.range = new Range(1, count);
				m_leaderboards[boardName] = board;

				if (Debug.isDebugBuild)
				{
					Debug.Log("TaldevanSocialManager LoadLeaderboard(" + boardName + ") Created");
				}
			}
			else if (m_leaderboards[boardName].loading)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("TaldevanSocialManager LoadLeaderboard(" + boardName + ") Already loading.");
				}
				
				return; //don't load another request while one is already being loaded
			}

			// Reached both for a new board and for a cached idle one, so repeated calls reload the
			// same board.
			m_leaderboards[boardName].LoadScores((bool result) => {

					if (result)
					{
						ILeaderboard board = m_leaderboards[boardName];	
				
						if (Debug.isDebugBuild)
						{
							Debug.Log("TaldevanSocialManager LoadLeaderboard(" + boardName + ") Received " + board.scores.Length + " scores");
						}

						// Profiles are fetched only when scores came back; an empty board leaves
						// m_userProfiles untouched.
						if (board.scores.Length > 0)
						{
							LoadUserProfilesForLeaderboard(boardName);	
						}
					}
					else if (Debug.isDebugBuild)
					{
						Debug.Log("TaldevanSocialManager LoadLeaderboard(" + boardName + ") Failed");
					}
			});
		}

		protected void LoadUserProfilesForLeaderboard(string boardName)
		{
			// Called from the LoadScores callback, so the board is normally already cached.
			if (!m_isAuthentiated || !m_leaderboards.ContainsKey(boardName) || m_userProfiles == null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("TaldevanSocialManager LoadUserProfilesForLeaderboard(" + boardName + ") Not ready");
				}

				return;
			}

			// One id per score, in score order; a user who appears twice is requested twice.
			List<string> userIds = new List<string>();
			foreach (IScore score in m_leaderboards[boardName].scores)
			{
				userIds.Add(score.userID);
			}

			if (Debug.isDebugBuild)
			{
				Debug.Log("TaldevanSocialManager LoadUserProfilesForLeaderboard(" + boardName + ") for " + userIds.Count + " users");
			}
			
			Social.LoadUsers(userIds.ToArray(), (IUserProfile[] profiles) => {
				
				foreach (IUserProfile user in profiles)
				{
					// Each returned profile is stored under its own id, overwriting any earlier
					// entry.
					m_userProfiles[user.id] = user;
				}
			});
		}
		
		public void ReportLeaderboardScore(long highScore, string boardName)
		{
			// Scores for boards that LoadLeaderboard has not yet cached are skipped without a log,
			// even when authenticated.
			if (m_isAuthentiated && m_leaderboards.ContainsKey(boardName))
			{
				Social.ReportScore(highScore, boardName, (bool success) =>
				{
					if (success)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("TaldevanSocialManager ReportLeaderboardScore(" + highScore + ", " + boardName + ") Succeeded");
						}
					}
					else if (Debug.isDebugBuild)
					{
						Debug.Log("TaldevanSocialManager ReportLeaderboardScore(" + highScore + ", " + boardName + ") Failed");
					}
				});
			}
		}
		
		/// <summary>
		/// Returns the cached board with whatever scores its last completed load left, or null when
		/// unauthenticated or never loaded.
		/// </summary>
		public ILeaderboard GetLeaderboard(string boardName)
		{
			if (m_isAuthentiated && m_leaderboards != null && m_leaderboards.ContainsKey(boardName))
			{
				return m_leaderboards[boardName];
			}
			
			if (Debug.isDebugBuild)
			{
				Debug.Log("TaldevanSocialManager GetLeaderboard(" + boardName + ") Not found");
			}
			
			return null;
		}
		
		/// <summary>
		/// Unknown ids, including users whose profiles have not arrived yet, give an empty string.
		/// </summary>
		public string GetUserName(string userID)
		{
			if (m_userProfiles != null && m_userProfiles.ContainsKey(userID))
			{
				return m_userProfiles[userID].userName;
			}
			
			return string.Empty;
		}
		
		public string GetLocalUserName()
		{
			// "Me" is used whenever the local user's name is empty.
			var localUserName = "Me";
			
			if (Social.localUser.userName.Length > 0)
			{
				localUserName = Social.localUser.userName;
			}
			
			return localUserName;
		}
		
		public void ShowAchievements()
		{
			// Opens the achievements UI with no authentication check.
			Social.ShowAchievementsUI();
		}
		
		protected void LoadAchievements()
		{
			if (m_isAuthentiated)
			{
				Social.LoadAchievements((IAchievement[] achievements) => 
				{
					// Only the count is logged; the achievements themselves are not kept.
					if (achievements.Length > 0)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("TaldevanSocialManager LoadAchievements() Received " + achievements.Length + " achievements");
						}
					}
					else if (Debug.isDebugBuild)
					{
						Debug.Log("TaldevanSocialManager LoadAchievements() Error: no achievements found");
					}
				});
			}
		}
		
		/// <summary>
		/// Progress is a fraction from 0 to 1. Values strictly between 0 and 1 set the achievement to
		/// at least that many whole percent steps, for example 0.456 gives 45. Zero is sent only with forceShow,
		/// and 1 or more goes through ReportProgress as a percentage, for example 1.0 gives 100.
		/// </summary>
		public void ReportAchievementProgress(string achievementID, double progress, bool forceShow = false)
		{
			if (m_isAuthentiated)
			{
				if (progress > 0.0f || forceShow)
				{
					// Both report callbacks reset this flag, whether the report succeeded or
					// failed.
					m_isAchievementReporting = true;

					// Use GooglePlayGames.PlayGamesPlatform instance to call SetStepsAtLeast() since Social.ReportProgress() doesn't support incremental achievements
					if (progress > 0 && progress < 1)
					{
						// The floored percent is the total of steps, so reporting the same total
						// again leaves the achievement where it stands.
						GooglePlayGames.PlayGamesPlatform.Instance.SetStepsAtLeast(achievementID, (int)(Mathf.Floor((float)progress * 100)), (bool success) =>
						{
							m_isAchievementReporting = false;
							
							if (success)
							{
								if (Debug.isDebugBuild)
								{
									Debug.Log("TaldevanSocialManager PGP.SetStepsAtLeast(" + achievementID + ", " + progress + ") Success");
								}
							}
							else if (Debug.isDebugBuild)
							{
								Debug.Log("TaldevanSocialManager PGP.SetStepsAtLeast(" + achievementID + ", " + progress + ") Failed");
							}
						});
					}
					else
					{
						// With forceShow, progress of 0 or below also lands here, so a progress of
						// 0 reports 0 percent.
						Social.ReportProgress(achievementID, (progress * 100), (bool success) =>
						{
							m_isAchievementReporting = false;
							
							if (success)
							{
								if (Debug.isDebugBuild)
								{
									Debug.Log("TaldevanSocialManager ReportAchievementProgress(" + achievementID + ", " + progress + ") Success");
								}
							}
							else if (Debug.isDebugBuild)
							{
								Debug.Log("TaldevanSocialManager ReportAchievementProgress(" + achievementID + ", " + progress + ") Failed");
							}
						});
					}
				}
			}
		}
	}
	
}
