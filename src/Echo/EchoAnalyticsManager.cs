/*
 * Sends gameplay analytics packets through the inherited XmitCustomPacket. On Start it runs the
 * base setup, enables the local log file and sends one app-launch packet. It then subscribes to
 * the "StartGame" and "PlayerDeath" signals, and each handler turns its event into packets.
 * OnDestroy removes the same two subscriptions. Every packet shown uses the flow category, and the
 * player-died handler sends one packet per session statistic.
 */
using UnityEngine;
using VelvaLia.Analytics;

namespace Echo
{
    public class EchoAnalyticsManager : TaldevanAnalyticsManager
    {
        protected override void Start()
        {
            // The base setup runs before anything here, so it is complete before the first packet
            // is transmitted.
            base.Start();

            if (Debug.isDebugBuild)
            {
                Debug.Log("In Echo Analytics manager");
            }

            //Allow logging to a local file
            EnableTaldevanAnalyticsLogFile();

            // Sent once per Start, and only after the log file has been enabled.
            AppLaunchedPacket();

            //Signals
            //-------------------------------
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", StartGamePacket);
            // The generic overload matches the signal's string payload, so PlayerDiedPacket must
            // keep a single string parameter.
            EchoSignalManager.Instance.SubscribeToSignal<string>("PlayerDeath", PlayerDiedPacket);
            //-------------------------------
        }

        //--------------------------------------------------------------------------
        void Update()
        {

        }
        //--------------------------------------------------------------------------
        private void OnDestroy()
        {
            // Unsubscribing happens only in play mode. Signal names and handlers must match those
            // used in Start, or the handlers stay registered.
            if(Application.isPlaying)
            {
                EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", StartGamePacket);
                EchoSignalManager.Instance.UnsubscribeToSignal<string>("PlayerDeath", PlayerDiedPacket);
            }
        } //onDestroy()

        //--------------------------------------------------------------------------
        private void AppLaunchedPacket()
        {
            // An empty subtype and value mark a plain event that carries no measurement.
            XmitCustomPacket(Echo.EchoAnalyticsConstants.EchoAnalyticsCategoryFlow,
                Echo.EchoAnalyticsConstants.EchoAnalyticsTypeAppLaunch,
                string.Empty, string.Empty);
        } //appLaunchedPacket()

        //--------------------------------------------------------------------------
        public void PlayerDiedPacket(string _val)
        {
            // The stats are read once, so all five packets describe the same snapshot of the
            // session.
            StatsManager.SessionStats stats = EchoServiceLocator.singleton.StatsManager.CurrentSessionStats;

            int inscore = stats.Score;
            int indestructionscore = stats.DestructionScore;
            int inbonusscore = stats.BonusScore;
            
            // The five packets share category and type and differ only in subtype and value. Each
            // value is sent as text; for example, a score of 1200 becomes "1200".
            XmitCustomPacket(Echo.EchoAnalyticsConstants.EchoAnalyticsCategoryFlow,
                Echo.EchoAnalyticsConstants.EchoAnalyticsTypePlayerDied,
                EchoAnalyticsConstants.EchoAnalyticsSubtypeScore,
                inscore.ToString());
            XmitCustomPacket(Echo.EchoAnalyticsConstants.EchoAnalyticsCategoryFlow,
                Echo.EchoAnalyticsConstants.EchoAnalyticsTypePlayerDied,
                EchoAnalyticsConstants.EchoAnalyticsSubtypeBonusScore,
                inbonusscore.ToString());
            XmitCustomPacket(Echo.EchoAnalyticsConstants.EchoAnalyticsCategoryFlow,
                Echo.EchoAnalyticsConstants.EchoAnalyticsTypePlayerDied,
                EchoAnalyticsConstants.EchoAnalyticsSubtypeDestructionScore,
                indestructionscore.ToString());
            XmitCustomPacket(Echo.EchoAnalyticsConstants.EchoAnalyticsCategoryFlow,
                Echo.EchoAnalyticsConstants.EchoAnalyticsTypePlayerDied,
                EchoAnalyticsConstants.EchoAnalyticsSubtypeDistance,
                stats.Distance.ToString());
            XmitCustomPacket(Echo.EchoAnalyticsConstants.EchoAnalyticsCategoryFlow,
                Echo.EchoAnalyticsConstants.EchoAnalyticsTypePlayerDied,
                EchoAnalyticsConstants.EchoAnalyticsSubtypeXp,
                stats.Experience.ToString());
        } //playerDiedPacket()

        //--------------------------------------------------------------------------
        private void StartGamePacket()
        {
            XmitCustomPacket(Echo.EchoAnalyticsConstants.EchoAnalyticsCategoryFlow,
                Echo.EchoAnalyticsConstants.EchoAnalyticsTypeStartTurn,
                string.Empty, string.Empty);
        } //startGamePacket()

        //--------------------------------------------------------------------------
        

        private string GetAppName()
        {
            return "CarsVsBosses";
        }

        //--------------------------------------------------------------------------
        private string GetAppVersion()
        {
            return "v0.00.01";
        }

        //--------------------------------------------------------------------------
        //Return UTC time string
        private string GetUtcTimeString()
        {
            // UtcNow keeps the result independent of the local time zone. The time part is the
            // TimeSpan's default text: hours, minutes and seconds, plus seven fractional digits
            // when the fraction is nonzero.
            System.DateTime theTime = System.DateTime.UtcNow;
            // The date and the time of day come from the same clock read.
            return theTime.ToString("yyyy-MM-dd") + " " + theTime.TimeOfDay;
        } //getUtcTimeString()
    }
}
