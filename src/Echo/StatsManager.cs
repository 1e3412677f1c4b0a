/*
 * Collects one play session's counters from signals and folds them into a persistent string-keyed
 * stats dictionary, stored as JSON passed through EncryptorDecryptor.EncryptDecrypt. Start loads
 * that file, seeds any missing key with "0", then subscribes to signals and starts two heartbeat
 * coroutines that broadcast live time, distance and score. State trigger signals reset, stop,
 * resume and end the session; "Go To Results" or "Boss Defeated" runs RecordSession, which adds
 * the session to the totals, updates the highs, pays out coins, advances experience levels and
 * saves. Every persistent value is a string parsed on each access, so reads and increments rely on
 * the key having been seeded first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleXOREncryption;
using LitJson;
using System;
using System.IO;

namespace Echo
{
public class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Each fodder kill adds this many points to BonusScore, so three fodder kills give 150 bonus
    /// points.
    /// </summary>
    public const int kFodderBonusPts = 50;                   // This needs to match in the manager and script!

    /// <summary>
    /// Appended directly to Application.persistentDataPath, which is why it starts with a slash.
    /// </summary>
    public const string kUserStatsSaveFile = "/user_stats.json";

    /// <summary>
    /// These string values are the keys written to the save file, not the constant names; some lack
    /// the k prefix, and renaming a value would orphan previously saved data.
    /// </summary>
    public const string kTotalScore = "kTotalScore";
    public const string kTotalExp = "kTotalExp";
    public const string kTotalDist = "kTotalDist";
    public const string kTotalTime = "kTotalTime";
    public const string kTotalBossKills = "TotalBossKills";
    public const string kTotalEnemyKills = "TotalEnemyKills";
    public const string kTotalFodderKills = "TotalFodderKills";
    public const string kTotalEnemyRams = "TotalEnemyRams";
    public const string kTotalCoinsCollected = "TotalCoinsCollected";
    public const string kTotalMissionsCompleted = "TotalMissionsCompleted";

    /// <summary>
    /// High keys hold the best single-session value and only ever rise, through CheckHighValueInt
    /// or CheckHighValueFloat.
    /// </summary>
    public const string kHighScore = "kHighScore";
    public const string kHighExp = "kHighExp";
    public const string kHighDist = "kHighDist";
    public const string kHighTime = "kHighTime";

    /// <summary>
    /// kExpLevel is the index of the player's current level; kExpForLevel is the experience
    /// gathered toward finishing that level and is replaced with the leftover on a level-up.
    /// </summary>
    public const string kExpLevel = "kExpLevel";
    public const string kExpForLevel = "kExpForLevel";

    // Stats counters
    public struct SessionStats
    {
        /// <summary>
        /// Both are Time.time readings; an end stamp above zero means the clock is stopped, and
        /// Reset and ResumeTime set it to -1 to mean running.
        /// </summary>
        public float m_startTimeStamp;
        public float m_endTimeStamp;

        /// <summary>
        /// Distance is truncated before the sum: Distance 120.7, DestructionScore 300 and two
        /// fodder kills give 120 + 300 + 100 = 520.
        /// </summary>
        public int Score
        {
            get { return (int)Distance + DestructionScore + BonusScore; }
        }
        public int Experience
        {
            get { return DestructionExperience + MissionsExperience; }
        }
        public int DestructionExperience { get; set; }
        public int MissionsExperience { get; set; }
        public int MissionsCount { get; set; }
        public int DestructionScore { get; set; }
        /// <summary>
        /// Derived rather than stored, so Reset clears it by zeroing FodderKilled.
        /// </summary>
        public int BonusScore
        {
            get { return FodderKilled * kFodderBonusPts; }
        }
        public int FodderKilled { get; set; }
        public int AIKilled { get; set; }
        public int BossKilled { get; set; }
        public int AIRammed { get; set; }
        public int Coins { get; set; }
        public float Distance { get; set; }
        /// <summary>
        /// While stopped this is a fixed span; while running it grows live with Time.time.
        /// </summary>
        public float PlayTime { 
            get{
              if( m_endTimeStamp > 0.0f ) {
                return m_endTimeStamp - m_startTimeStamp;
              }
              else {
                return Time.time - m_startTimeStamp;
              }
            }
        }

        /// <summary>
        /// Score, Experience and BonusScore are derived, so zeroing their inputs brings them to
        /// zero too; the clock restarts at the current time.
        /// </summary>
        public void Reset() {
            DestructionExperience = 0;
            MissionsExperience = 0;
            MissionsCount = 0;
            Distance = 0.0f;
            FodderKilled = 0;
            AIKilled = 0;
            BossKilled = 0;
            AIRammed = 0;
            DestructionScore = 0;
            Coins = 0;
            m_startTimeStamp = Time.time;
            m_endTimeStamp = -1.0f;
        }

        public void StopTime() {
            m_endTimeStamp = Time.time;
        }

        /// <summary>
        /// Shifts the start forward by the stopped gap so the gap is not counted: start 10, stopped
        /// at 40 (30 counted), resumed at 55 gives start 25, and PlayTime continues from 30.
        /// </summary>
        public void ResumeTime() {
            float timeCounted = PlayTime;
            m_startTimeStamp = Time.time - timeCounted;
            m_endTimeStamp = -1.0f;
        }
    }

    /// <summary>
    /// One row of the experience table: amount is the experience a level needs, and reward is
    /// handed to AddLootBoxToPlayerInventory when a level-up lands on this row.
    /// </summary>
    [Serializable]
    public struct ExperienceItem
    {
        public int amount;
        public string reward;
    }

    /// <summary>
    /// Gates the distance and destruction handlers; cleared on death or quit.
    /// </summary>
    private bool m_isInGameSession = false;
    /// <summary>
    /// Kept as a field so Reset, StopTime and ResumeTime mutate it in place; CurrentSessionStats
    /// hands out a copy, so callers cannot change it.
    /// </summary>
    private SessionStats m_currentSessionStats;
    private Dictionary<string, string> m_savedStats = new Dictionary<string, string>();

	/// <summary>
	/// When false, distance and destruction stop counting, but coins, missions and rams still do.
	/// </summary>
	[HideInInspector]
	public bool RecordStats = true;
	
	[SerializeField] private ExperienceTable m_experienceTable;
	[SerializeField] private CoinScoreTableManifest m_coinScoreBonusTable;

    /// <summary>
    /// Filled only at the end of RecordSession, so it holds the previous session until the next one
    /// is recorded.
    /// </summary>
    private SessionStatsEarnedData m_lastSessionStats;
    public SessionStats CurrentSessionStats { 
        get{ return m_currentSessionStats; } 
    }
    public SessionStatsEarnedData LastSessionStats { 
        get{ return m_lastSessionStats; } 
    }

    /// <summary>
    /// LoadStats replaces the whole dictionary, so SetDefaultValues has to run after it or the
    /// seeded defaults would be thrown away.
    /// </summary>
    void Start ()
    {
        LoadStats();
        SetDefaultValues();

        EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnStateChanged );
        EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj );
        EchoSignalManager.Instance.SubscribeToSignal<float>("kPlayerMovedForward", OnPlayerMoveForward );
        EchoSignalManager.Instance.SubscribeToSignal<int>("kPlayerCollectedCoin", OnPlayerCollectedCoin );
        EchoSignalManager.Instance.SubscribeToSignal<MissionManifest>("MissionComplete", OnMissionComplete );
		
        // Started by name and never stopped, so both heartbeats run for the component's whole
        // lifetime, in or out of a session.
        StartCoroutine( "SendTimeHeartBeat" );
        StartCoroutine( "SendDistHeartBeat" );
    }
    void Update() {
    }
    void OnDestroy() {
        EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetStateTrigger", OnStateChanged );
        EchoSignalManager.Instance.UnsubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj );
        EchoSignalManager.Instance.UnsubscribeToSignal<float>("kPlayerMovedForward", OnPlayerMoveForward );
        EchoSignalManager.Instance.UnsubscribeToSignal<int>("kPlayerCollectedCoin", OnPlayerCollectedCoin );
        EchoSignalManager.Instance.UnsubscribeToSignal<MissionManifest>("MissionComplete", OnMissionComplete );
    }

    /// <summary>
    /// Only adds keys that are absent, so values loaded from the save file are left untouched.
    /// </summary>
    void SetDefaultValues() {
        EnsureItemExists( StatsManager.kTotalScore, "0" );
        EnsureItemExists( StatsManager.kTotalExp, "0" );
        EnsureItemExists( StatsManager.kTotalDist, "0" );
        EnsureItemExists( StatsManager.kTotalTime, "0" );
        EnsureItemExists( StatsManager.kTotalBossKills, "0" );
        EnsureItemExists( StatsManager.kTotalEnemyKills, "0" );
        EnsureItemExists( StatsManager.kTotalFodderKills, "0" );
        EnsureItemExists( StatsManager.kTotalEnemyRams, "0" );
        EnsureItemExists( StatsManager.kTotalCoinsCollected, "0" );
        EnsureItemExists( StatsManager.kTotalMissionsCompleted, "0" );

        EnsureItemExists( StatsManager.kHighScore, "0" );
        EnsureItemExists( StatsManager.kHighExp, "0" );
        EnsureItemExists( StatsManager.kHighDist, "0" );
        EnsureItemExists( StatsManager.kHighTime, "0" );

        EnsureItemExists( StatsManager.kExpLevel, "0" );
        EnsureItemExists( StatsManager.kExpForLevel, "0" );
    }

    // PUBLIC ACCESS TO USERSTATS BLOB

    public void LoadStats() {
        // Reads the whole file, reverses the same EncryptDecrypt call SaveStats applies, and
        // deserializes it as a flat string dictionary; with no file the stats start empty.
        if( File.Exists( Application.persistentDataPath + kUserStatsSaveFile ) ) {
            StreamReader reader = new StreamReader( Application.persistentDataPath + kUserStatsSaveFile );
            string saveFileContents = reader.ReadToEnd();

            string saveFileContentsDecrypted = EncryptorDecryptor.EncryptDecrypt( saveFileContents );

            m_savedStats = JsonMapper.ToObject<Dictionary<string, string>>( saveFileContentsDecrypted );
            if( Debug.isDebugBuild ) Debug.Log("User Stats - userstats loaded: " + Application.persistentDataPath + kUserStatsSaveFile );
            reader.Close();
        }
        else {
            m_savedStats = new Dictionary<string, string>();
            if( Debug.isDebugBuild ) Debug.Log("User Stats - userblob not found: " + Application.persistentDataPath + kUserStatsSaveFile );
        }
    }

    /// <summary>
    /// Rewrites the whole file from the in-memory dictionary on every call.
    /// </summary>
    public void SaveStats() {
        string saveFileContes = JsonMapper.ToJson( m_savedStats );
        string enscryptedsaveFileContents = EncryptorDecryptor.EncryptDecrypt( saveFileContes );

        StreamWriter writer = new StreamWriter( Application.persistentDataPath + kUserStatsSaveFile );
        writer.Write( enscryptedsaveFileContents );
        writer.Close();
        if( Debug.isDebugBuild ) Debug.Log("User Stats - userblob created: " + Application.persistentDataPath + kUserStatsSaveFile );
    }

    /// <summary>
    /// Captures the level progress before anything below changes it, since both the results data
    /// and the level-up loop start from this old value.
    /// </summary>
    public void RecordSession() {
        // Note the last status of the exp to level
        int prevExpPoints = GetIntItem( kExpForLevel );

        // Update stats and record improved scores
        IncrementIntItem( kTotalScore, m_currentSessionStats.Score );
        IncrementIntItem( kTotalExp, m_currentSessionStats.Experience );
        IncrementFloatItem( kTotalDist, m_currentSessionStats.Distance );
        IncrementFloatItem( kTotalTime, m_currentSessionStats.PlayTime );
        IncrementIntItem( kTotalBossKills, m_currentSessionStats.BossKilled );
        IncrementIntItem( kTotalEnemyKills, m_currentSessionStats.AIKilled );
        IncrementIntItem( kTotalFodderKills, m_currentSessionStats.FodderKilled );
        IncrementIntItem( kTotalEnemyRams, m_currentSessionStats.AIRammed );
        IncrementIntItem( kTotalCoinsCollected, m_currentSessionStats.Coins );
        IncrementIntItem( kTotalMissionsCompleted, m_currentSessionStats.MissionsCount );

        // Socialmanager offers a special progress report on game count: 
        EchoServiceLocator.singleton.SocialManager.ReportEndOfTurnAchievementProgress();

        // The old high score is kept for the results data before the new score may replace it; it
        // is -1 if the key is missing.
        int prevHighScore = CheckHighValueInt( kHighScore, m_currentSessionStats.Score );
        CheckHighValueInt( kHighExp, m_currentSessionStats.Experience );
        CheckHighValueFloat( kHighDist, m_currentSessionStats.Distance );
        CheckHighValueFloat( kHighTime, m_currentSessionStats.PlayTime );

        // Record main leaderboard score
        EchoServiceLocator.singleton.SocialManager.ReportMainLeaderboardScore(m_currentSessionStats.Score);

        // Increment exp
        IncrementIntItem( kExpForLevel, m_currentSessionStats.Experience );

        // Init SessionResults
        SessionStatsEarnedData sessionResults = new SessionStatsEarnedData();

        // Stored coins become the base, session coins plus the score-based bonus become the
        // earnings, and their sum is written back: base 500, 40 collected and a bonus of 25 store
        // 565.
        string coinStore = string.Empty;
        if( EchoServiceLocator.singleton.GameInfo.GetInfoItem( "TotalCoins", out coinStore ) )
            sessionResults.baseCoins = int.Parse( coinStore );
        sessionResults.coinsEarned = m_currentSessionStats.Coins;

        var coinBonus = m_coinScoreBonusTable.GetCoinBonusFromScore(m_currentSessionStats.Score);
        sessionResults.coinsEarned += coinBonus;
        EchoServiceLocator.singleton.GameInfo.SetInfoItem( "TotalCoins", (sessionResults.baseCoins + sessionResults.coinsEarned).ToString() );

        int prevLevel = GetIntItem( kExpLevel );
        sessionResults.baseExpPtsLevel = prevExpPoints;
        sessionResults.baseExpLevel = prevLevel;
        sessionResults.expPtsFromDestructionEarned = m_currentSessionStats.DestructionExperience;
        sessionResults.expPtsFromMissionsEarned = m_currentSessionStats.MissionsExperience;
        sessionResults.destructionScore = m_currentSessionStats.DestructionScore;
        sessionResults.distanceTraveled = (int)m_currentSessionStats.Distance;
        sessionResults.bonusScore = m_currentSessionStats.BonusScore;
        sessionResults.prevHighScore = prevHighScore;
        // Both lookups are clamped to the table, so at the last row "this" and "next" report the
        // same amount.
        sessionResults.expPtsNeededForThis = GetExperienceNeededForLevel( prevLevel );
        sessionResults.expPtsNeededForNext = GetExperienceNeededForLevel( prevLevel + 1 );

        // Each pass spends what the current level still needs and moves up. With amounts 100, 200,
        // 300, level 0, 80 points and 250 new: 80 + 250 ≥ 100 leaves 230 at level 1; 230 ≥ 200
        // leaves 30 at level 2; 30 < 300 stops, giving two levels and 30 stored points.
        int pts = prevExpPoints;                                      // Pts to level (start point)
        int newExp = m_currentSessionStats.Experience;                // New exp earned from game
        // Clamped to the last row, so at the top of the table each further full amount of that row
        // counts as another level.
        int level_index = Mathf.Clamp( prevLevel, 0, m_experienceTable.ExpTable.Count-1 );          // Note: not ClampToTable

        bool leveledUp = false;
        while( pts + newExp >= m_experienceTable.ExpTable[ level_index ].amount ) {
            leveledUp = true;                                               // Note level up identified

            newExp -= ( m_experienceTable.ExpTable[ level_index ].amount - pts );   // Remove the required exp from new added stats       
            level_index++;                                                  // Move to next level
            pts = 0;                                                        // Reset pts since we have leveled
	        
            // note: this number is used in GameManager to display user's level
            level_index = Mathf.Clamp( level_index, 0, m_experienceTable.ExpTable.Count-1 );
	        
            // The loot box comes from the row just reached, so reaching level 1 pays row 1's
            // reward.
            IncrementIntItem( kExpLevel, 1 );                                 // Increment level

            // reward a loot box
            EchoServiceLocator.singleton.GameInfo.AddLootBoxToPlayerInventory(m_experienceTable.ExpTable[ level_index ].reward);
        }

        // After a level-up only the leftover experience carries into the new level; otherwise the
        // session's experience is added to the previous progress.
        if( leveledUp ) {
            SetIntItem( kExpForLevel, newExp );                               // Set new leveled exp pts
        }
        else {
            SetIntItem( kExpForLevel, (prevExpPoints + newExp) );             // Set new exp pts
        }

        m_lastSessionStats = sessionResults;
        SaveStats();                                                    // Save out to client
    }
    /// <summary>
    /// A missing key is not created; it returns 0 and leaves the dictionary unchanged. A stored
    /// value that is not an integer makes int.Parse throw.
    /// </summary>
    public int IncrementIntItem( string key, int delta ) {
        if( !m_savedStats.ContainsKey( key ) ) {
            if( Debug.isDebugBuild ) Debug.LogError( "Stats Key is missing: " + key );
            return 0;
        }
        int newVal = (int.Parse( m_savedStats[key] ) + delta);
        m_savedStats[key] = newVal.ToString();
        return newVal;
    }
    public float IncrementFloatItem( string key, float delta ) {
        if( !m_savedStats.ContainsKey( key ) ) {
            if( Debug.isDebugBuild ) Debug.LogError( "Stats Key is missing: " + key );
            return 0.0f;
        }
        float newVal = (float.Parse( m_savedStats[key] ) + delta);
        m_savedStats[key] = newVal.ToString();
        return newVal;
    }

    // Will compare and update if appropraite. Returns previous high value. Useful for track changes for end of session
    public int CheckHighValueInt( string key, int newValue ) {
        if( !m_savedStats.ContainsKey( key ) ) {
            if( Debug.isDebugBuild ) Debug.LogError( "Stats Key is missing: CheckHighValueInt: " + key );
            return -1;
        }
        int oldVal = (int.Parse( m_savedStats[key] ));
        if( newValue > oldVal ) {
            m_savedStats[key] = newValue.ToString();
        }
        return oldVal;
    }
    /// <summary>
    /// Same as CheckHighValueInt but returns nothing, since no caller here needs the old float
    /// high.
    /// </summary>
    public void CheckHighValueFloat( string key, float newValue ) {
        if( !m_savedStats.ContainsKey( key ) ) {
            if( Debug.isDebugBuild ) Debug.LogError( "Stats Key is missing: CheckHighValueInt: " + key );
            return;
        }
        float oldVal = (float.Parse( m_savedStats[key] ));
        if( newValue > oldVal ) {
            m_savedStats[key] = newValue.ToString();
        }
    }

    // Careful - the key must exist, or returns 0
    public int GetIntItem( string key ) {
        int val = 0;
        if( m_savedStats.ContainsKey( key ) ) {
            val = (int.Parse( m_savedStats[key] ));
        }
        return val;
    }
    /// <summary>
    /// Unlike the increment methods, this creates the key when it is missing.
    /// </summary>
    public void SetIntItem( string key, int val ) {
        m_savedStats[key] = val.ToString();
    }

    // Careful - the key must exist, or returns 0
    public float GetFloatItem( string key ) {
        float val = 0.0f;
        if( m_savedStats.ContainsKey( key ) ) {
            val = (float.Parse( m_savedStats[key] ));
        }
        return val;
    }

    // Simple sanity check to verify the key exists or create it
    void EnsureItemExists( string desc, string defaultValue ) {
        string val_s = string.Empty;
        if( !m_savedStats.TryGetValue( desc, out val_s ) ) {
            m_savedStats.Add( desc, defaultValue );
        }
    }




    /// <summary>
    /// "Play Game" and "Player Restart" do the same reset, and kResetScore carries the freshly
    /// reset score, which is 0. Recording leaves the session flag as it is, and "Quit" clears the
    /// flag without stopping the clock.
    /// </summary>
    void OnStateChanged( string state ) {
        if( state == "Play Game" ) {
            m_isInGameSession = true;
            m_currentSessionStats.Reset();

            EchoSignalManager.Instance.EmitSignal<int>("kResetScore", m_currentSessionStats.Score );        // Trigg all scorechanged displays to reset
        }
        else if( state == "Player Restart" ) {
            m_isInGameSession = true;
            m_currentSessionStats.Reset();

            EchoSignalManager.Instance.EmitSignal<int>("kResetScore", m_currentSessionStats.Score );        // Trigg all scorechanged displays to reset
        }
        else if( state == "Go To Results" || state == "Boss Defeated" ) {                                   // Sorta a hack, but this is goodtime
            // Write obeserver stats to user stats blob:
            RecordSession();
        }
        else if( state == "Player Dieing" ) {
            m_isInGameSession = false;
            // Freezing the clock here keeps the time spent dead out of PlayTime until "Continue
            // Game" resumes it.
            m_currentSessionStats.StopTime();       // in-case this mid-game, we do not want to incrament more time. This is checked at car session record - at Results
        }
        else if( state == "Quit" ) {
            m_isInGameSession = false;
        }
        else if( state == "Continue Game" ) {
            m_isInGameSession = true;
            m_currentSessionStats.ResumeTime();
        }
    }

    /// <summary>
    /// Accumulates each forward step's delta into session distance.
    /// </summary>
    void OnPlayerMoveForward( float delta ) {
        if( m_isInGameSession && RecordStats ) {
            m_currentSessionStats.Distance += delta;
        }
    }

    /// <summary>
    /// Points and experience come from ScoreData when present; the kill counters depend only on the
    /// tag, so an untagged object can still score.
    /// </summary>
    void OnPlayerDestroyedObj( GameObject destroyedObj, int points, bool fromRam, string hitType ) {
        if( m_isInGameSession && RecordStats ) {
            ScoreData scoreModifier = destroyedObj.GetComponent<ScoreData>();
            if( scoreModifier != null ) {
                // Note DestructionScore is used to display destruction value on hit 
                m_currentSessionStats.DestructionScore += scoreModifier.OnDestroyPoints;
                EchoSignalManager.Instance.EmitSignal<int, GameObject>("kDestructionScoreChanged", scoreModifier.OnDestroyPoints, destroyedObj );   // ScoreDisplay on ram requires!

                m_currentSessionStats.DestructionExperience += scoreModifier.OnDestroyExp;
                // The signal carries total session experience, mission experience included, not
                // just this kill's share.
                EchoSignalManager.Instance.EmitSignal<int>("kExpChanged", m_currentSessionStats.Experience );   // ScoreDisplay and end game - does not require this as is called at end
            }

            // Identify type and store status
            if( destroyedObj.tag == "Fodder") {
                m_currentSessionStats.FodderKilled += 1;
            }
            else if( destroyedObj.tag == "AiCar") {
                // AiCar objects carrying a BossDesignator count as boss kills, all others as
                // ordinary AI kills.
                if( destroyedObj.GetComponent<BossDesignator>() ) {
                    m_currentSessionStats.BossKilled += 1;
                }
                else {
                    m_currentSessionStats.AIKilled += 1;
                }
            }
        }
    }

    /// <summary>
    /// Called directly rather than through a signal, and counts even outside a session or with
    /// RecordStats off.
    /// </summary>
    public void OnPlayerRammedAI() {
        m_currentSessionStats.AIRammed += 1;
    }
    
    void OnPlayerCollectedCoin( int _val ) {
        // Owning the coin doubler doubles each pickup, so a value of 5 adds 10.
        var valueToAdd = _val * (!EchoServiceLocator.singleton.EconomyManager.IsCoinDoublerOwned() ? 1 : 2);
        m_currentSessionStats.Coins += valueToAdd;
    }

    void OnMissionComplete(MissionManifest manifest)
    {
        // Star count minus one is used as the difficulty index, so a three-star mission asks for
        // index 2; this counts even outside a session.
        int expEarned = EchoServiceLocator.singleton.MissionManager.GetExperienceForDifficulty( manifest.StarCount - 1 );
        m_currentSessionStats.MissionsExperience += expEarned;
        m_currentSessionStats.MissionsCount += 1;
    }

    IEnumerator SendTimeHeartBeat() {
        while( true ) {
            // Emits live PlayTime every 0.1 seconds, which keeps rising between sessions unless
            // the clock was stopped.
            EchoSignalManager.Instance.EmitSignal<float>("kElapsedTimeHeartBeat", m_currentSessionStats.PlayTime );
            yield return new WaitForSeconds( 0.1f );
        }
    }

    // BossControlScript acts on the distance signal to position the hilighter mark.
    IEnumerator SendDistHeartBeat() {
        while( true ) {
            // Emits distance and the derived score every 0.05 seconds, twice as often as the time
            // heartbeat.
            EchoSignalManager.Instance.EmitSignal<float>("kDistanceHeartBeat", m_currentSessionStats.Distance );
            EchoSignalManager.Instance.EmitSignal<int>("kScoreChanged", m_currentSessionStats.Score );
            yield return new WaitForSeconds( 0.05f );
        }
    }

    public int GetExperienceNeededForLevel(int level)
    {
        // Out-of-range levels fall back to the nearest row: negative gives the first amount,
        // beyond the table gives the last.
        level = Mathf.Clamp( level, 0, m_experienceTable.ExpTable.Count-1 );
        return m_experienceTable.ExpTable[ level ].amount;
    }

}
}
