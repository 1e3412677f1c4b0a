/*
 * Shows end-of-run results as a frame-driven count-up in four stages: distance, destruction score,
 * bonus score, then experience from destruction. OnShow fills the labels from the last session's
 * stats and sets m_stage to -1 with m_stageCompleted true, so the first Update calls
 * StartNextStage and enters stage 0. Each later Update runs UpdateStage, which adds a fixed
 * increment per frame until the stage timer runs out; CompleteStage then snaps the labels to the
 * exact session values and starts the next stage in the same frame. When the stage number passes
 * 3, m_sequenceCompleted is set and Update stops working.
 */
namespace Echo
{
    using DG.Tweening;
    using VelvaLia;
    using UnityEngine;
    using UnityEngine.UI;

    public class ResultsDialogController : UIDialogBase
    {
        [SerializeField]
        private Text m_totalScore;
        [SerializeField]
        private Text m_distance;
        [SerializeField]
        private Text m_killScore;
        [SerializeField]
        private Text m_bonus;
        [SerializeField]
        private Text m_level;
        [SerializeField]
        private Slider m_levelBar;
        [SerializeField]
        private Text m_highScore;
        [SerializeField]
        private Text m_nextLevelXP;
        [SerializeField]
        private Text m_xpEarned;
        [SerializeField]
        private GameObject m_resultsGameObject;
        [SerializeField]
        private GameObject m_levelUpGameObject;
        [SerializeField]
        private GameObject m_okButtonGameObject;

        /// <summary>
        /// Running total shown while stages 0 to 2 count; each stage continues from the previous
        /// stage's final value.
        /// </summary>
        int m_anim_totalScore;


        SessionStatsEarnedData m_lastSession;

        int m_distance_target;
        int m_killscore_target;
        int m_bonus_target;

        /// <summary>
        /// Per-stage counters that UpdateStage advances by m_incrementor and CompleteStage
        /// overwrites with the exact figures.
        /// </summary>
        int m_anim_distance;
        int m_anim_killScore;
        int m_anim_bonus;

        /// <summary>
        /// Once set, the shown maximum switches from expPtsNeededForThis to expPtsNeededForNext.
        /// </summary>
        bool m_anim_overranLevel;
        int m_anim_level;
        int m_anim_levelPts;

        int m_anim_xpEarned;

        int m_totalScoreFontSize;
        int m_distanceFontSize;
        int m_killScoreFontSize;
        int m_bonusScoreFontSize;
        int m_levelFontSize;

        /// <summary>
        /// m_stage selects the switch branch, m_stageTimer counts down the seconds left in it, and
        /// m_incrementor is the amount added per frame.
        /// </summary>
        int m_stage;
        float m_stageTimer;
        int m_incrementor;

        bool m_stageCompleted;
        bool m_sequenceCompleted;
        bool m_beatHighScore;

        /// <summary>
        /// Scale used by HilightText; ResetText restores Vector3.one.
        /// </summary>
        Vector3 m_highlightTextScale = new Vector3(1.2f, 1.2f, 1.2f);


        public override void OnShow(object parameter = null)
        {
            base.OnShow(null);

            m_lastSession = EchoServiceLocator.singleton.StatsManager.LastSessionStats;

            m_totalScore.text = "0";
            m_distance.text = "0";
            m_killScore.text = "0";
            m_bonus.text = "0";
            m_level.text = m_lastSession.baseExpLevel.ToString();
            m_xpEarned.text = "0";
            

            // Shows current points over the points needed for this level, such as "80/100".
            m_nextLevelXP.text = string.Format("{0}/{1}", m_lastSession.baseExpPtsLevel, m_lastSession.expPtsNeededForThis);
            m_highScore.text = m_lastSession.prevHighScore.ToString();

            // Font sizes are stored but are never read back.
            m_totalScoreFontSize = m_totalScore.fontSize;
            m_distanceFontSize = m_distance.fontSize;
            m_killScoreFontSize = m_killScore.fontSize;
            m_bonusScoreFontSize = m_bonus.fontSize;
            m_levelFontSize = m_level.fontSize;

            m_anim_overranLevel = false;
            m_anim_level = m_lastSession.baseExpLevel;
            m_anim_levelPts = m_lastSession.baseExpPtsLevel;
            m_anim_xpEarned = 0;

            // Sets the level label and the bar before any stage runs, so the bar opens at the
            // session's starting fill.
            SetLevelSlider( m_anim_level, m_anim_levelPts, m_lastSession.expPtsNeededForThis );

            ResetText(m_totalScore);
            ResetText(m_distance);
            ResetText(m_killScore);
            ResetText(m_bonus);
            ResetText(m_level);
            ResetText(m_nextLevelXP);
            ResetText(m_xpEarned);

            // With m_stageCompleted true, the first Update moves from -1 to stage 0.
            m_stage = -1;

            m_stageCompleted = true;

            m_sequenceCompleted = false;

            m_beatHighScore = false;

            m_okButtonGameObject.SetActive(false);
        }

        private float SetLevelSlider(int _currentLevel, int _currentPts, int _maxPts)
        {
            m_level.text = _currentLevel.ToString();

            float result = (float)_currentPts / (float)_maxPts;
            m_levelBar.value = result;
            return result;
        }

        private void Update()
        {
            // Update does no work outside play mode or once the last stage has ended.
            if (Application.isPlaying && m_sequenceCompleted == false)
            {
                if (m_stageCompleted)
                {
                    StartNextStage();
                }

                UpdateStage();
            }
        }

        private void StartNextStage()
        {
            // Cleared here and never set true again after OnShow; CompleteStage moves to the next
            // stage by calling this method directly.
            m_stageCompleted = false;

            m_stage += 1;

            switch (m_stage)
            {
                case 0:

                    HilightText(m_distance);
                    HilightText(m_totalScore);

                    m_stageTimer = 0.75f;

                    // Each stage lasts 0.75 s; see CalculateIncrementor for how the step size
                    // follows from that.
                    m_incrementor = CalculateIncrementor(m_lastSession.distanceTraveled, m_stageTimer);

                    m_anim_distance = 0;
                    m_anim_totalScore = 0;

                    break;
                case 1:

                    HilightText(m_killScore);
                    HilightText(m_totalScore);

                    m_stageTimer = 0.75f;

                    m_incrementor = CalculateIncrementor(m_lastSession.destructionScore, m_stageTimer);

                    m_anim_killScore = 0;
                    break;
                case 2:

                    HilightText(m_bonus);
                    HilightText(m_totalScore);

                    m_stageTimer = 0.75f;

                    m_incrementor = CalculateIncrementor(m_lastSession.bonusScore, m_stageTimer);

                    m_anim_bonus = 0;
                    break;
                case 3:

                    HilightText(m_level);
                    HilightText(m_nextLevelXP);
                    HilightText(m_xpEarned);

                    m_stageTimer = 0.75f;

                    // Only destruction experience counts here; mission experience is not shown by
                    // this dialog.
                    m_incrementor = CalculateIncrementor(m_lastSession.expPtsFromDestructionEarned, m_stageTimer);

                    break;

                default:
                    // Reached after stage 3, which ends all further work in Update.
                    m_sequenceCompleted = true;
                    return;
            }
        }

        private void UpdateStage()
        {
            // Subtracts the fixed timestep once per rendered frame, so the stage lasts a set
            // number of frames: with a 0.02 s timestep, 0.75 s takes about 38 frames.
            m_stageTimer -= Time.fixedDeltaTime;

            if (m_stageTimer < 0)
            {
                CompleteStage();
            }
            else
            {
                switch (m_stage)
                {
                    case 0:

                        m_anim_distance += m_incrementor;
                        m_anim_totalScore += m_incrementor;

                        m_distance.text = m_anim_distance.ToString();

                        SetScoreAgainstHighScore( m_anim_totalScore );

                        break;
                    case 1:

                        m_anim_killScore += m_incrementor;
                        m_anim_totalScore += m_incrementor;

                        m_killScore.text = m_anim_killScore.ToString();

                        SetScoreAgainstHighScore(m_anim_totalScore);

                        break;
                    case 2:

                        m_anim_bonus += m_incrementor;
                        m_anim_totalScore += m_incrementor;

                        m_bonus.text = m_anim_bonus.ToString();

                        SetScoreAgainstHighScore(m_anim_totalScore);

                        break;
                    case 3:

                        m_anim_xpEarned += m_incrementor;

                        m_anim_levelPts += m_incrementor;

                        // Strictly greater: the animated points must pass the level's requirement
                        // before the level rises and the count restarts at 0.
                        if (m_anim_levelPts > m_lastSession.expPtsNeededForThis)
                        {
                            m_anim_levelPts = 0;
                            m_anim_level += 1;

                            m_anim_overranLevel = true;
                        }

                        // After a level-up the fraction is measured against the next level's
                        // requirement.
                        int maxPts = m_anim_overranLevel == false ? m_lastSession.expPtsNeededForThis : m_lastSession.expPtsNeededForNext;

                        m_nextLevelXP.text = string.Format("{0}/{1}", m_anim_levelPts, maxPts);
                        m_xpEarned.text = m_anim_xpEarned.ToString();

                        SetLevelSlider(m_anim_level, m_anim_levelPts, maxPts);

                        break;
                }
            }
        }

        private void CompleteStage()
        {
            switch (m_stage)
            {
                case 0:

                    ResetText(m_distance);
                    ResetText(m_totalScore);

                    // The exact session values replace the truncated per-frame sums, so the labels
                    // end on the true figures.
                    m_anim_distance = m_lastSession.distanceTraveled;
                    m_anim_totalScore = m_lastSession.distanceTraveled;

                    m_distance.text = m_anim_distance.ToString();

                    SetScoreAgainstHighScore(m_anim_totalScore);

                    break;
                case 1:

                    ResetText(m_killScore);
                    ResetText(m_totalScore);

                    m_anim_killScore = m_lastSession.destructionScore;
                    // The total is rebuilt from the session figures rather than from the running
                    // counter, so rounding in the earlier stages cannot carry forward.
                    m_anim_totalScore = m_lastSession.distanceTraveled + m_lastSession.destructionScore;

                    m_killScore.text = m_anim_killScore.ToString();

                    SetScoreAgainstHighScore(m_anim_totalScore);

                    break;
                case 2:

                    ResetText(m_bonus);
                    ResetText(m_totalScore);

                    m_anim_bonus = m_lastSession.bonusScore;
                    m_anim_totalScore = m_lastSession.distanceTraveled + m_lastSession.destructionScore + m_lastSession.bonusScore;

                    m_bonus.text = m_anim_bonus.ToString();

                    SetScoreAgainstHighScore(m_anim_totalScore);

                    break;
                case 3:

                    ResetText(m_level);
                    ResetText(m_nextLevelXP);
                    ResetText(m_xpEarned);

                    m_xpEarned.text = m_lastSession.expPtsFromDestructionEarned.ToString();

                    // activate ok button
                    m_okButtonGameObject.SetActive(true);

                    // The truncated steps can stop the animated points short of a level-up that
                    // the real total reaches, so the real total decides it here.
                    if( !m_anim_overranLevel && m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned > m_lastSession.expPtsNeededForThis )
                    {
                        m_anim_level += 1;
                        m_anim_overranLevel = true;
                    }

                    if( m_anim_overranLevel )
                    {
                        // Base 80 plus 50 earned against 100 needed leaves 30, shown as "30/next",
                        // and the level-up panel replaces the results panel.
                        int ptsOverRan = m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned - m_lastSession.expPtsNeededForThis;

                        SetLevelSlider(m_anim_level, ptsOverRan, m_lastSession.expPtsNeededForNext);

                        m_nextLevelXP.text = string.Format("{0}/{1}", ptsOverRan, m_lastSession.expPtsNeededForNext);
                        
                        m_resultsGameObject.SetActive(false);
                        m_levelUpGameObject.SetActive(true);
                    }
                    else
                    {
                        // A sum exactly equal to the requirement, such as 50 plus 50 against 100,
                        // stays on this level and shows "100/100".
                        SetLevelSlider(m_anim_level, m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned, m_lastSession.expPtsNeededForThis );

                        m_nextLevelXP.text = string.Format("{0}/{1}", m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned, m_lastSession.expPtsNeededForThis);
                    }

                    break;
            }

            // Starts the next stage in the same frame; after stage 3 this reaches the default
            // branch and ends the sequence.
            StartNextStage();
        }

        private void SetScoreAgainstHighScore( int _nowscore )
        {
            // Always writes the m_anim_totalScore field; the argument only decides whether the
            // high-score label is replaced.
            m_totalScore.text = m_anim_totalScore.ToString();

            if (_nowscore > m_lastSession.prevHighScore)
            {
                m_highScore.text = _nowscore.ToString();
            }
        }

        private void HilightText( Text _text )
        {
            _text.color = Color.yellow;
            _text.transform.localScale = m_highlightTextScale;
        }

        private void ResetText( Text _text )
        {
            _text.color = Color.white;
            _text.transform.localScale = Vector3.one;
        }

        private int CalculateIncrementor( int _value, float _secondsToPresent)
        {
            // Assumes 60 steps per second: 0.75 s gives 45 steps, so 1,000 points step by 22, and
            // any value under 45 steps by 0 until CompleteStage snaps it.
            float increments = _secondsToPresent * 60.0f;

            if (increments <= 0.0f)
            {
                return _value;
            }

            return (int)(_value / increments);
        }

        //--------------------------------------------------------------------------------------------
        //
        //  S I G N A L   R E C E I V E R S
        //
        //--------------------------------------------------------------------------------------------
        public void ResultsPlayButtonPressed()
        {
            // Emits the restart signals, then closes the dialog registered as ResultsDialog2 and
            // sets timeScale back to 1.
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Player Restart"); // restart the game
            EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
            EchoSignalManager.Instance.EmitSignal("StartGame");
            VelvaLia.UIManager.singleton.CloseDialog("ResultsDialog2");
            Time.timeScale = 1.0f;
        }

        public void ResultsDoneButtonPressed()
        {
            // Sends the state trigger for returning to the menu, then sets timeScale back to 1 and
            // closes ResultsDialog2.
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game Complete"); // return to main menu
            Time.timeScale = 1.0f;
            VelvaLia.UIManager.singleton.CloseDialog("ResultsDialog2");
        }

        public void ResultsLootButtonPressed()
        {
            // Closes ResultsDialog2 and opens LootCrateDialog, with no loot check.
            VelvaLia.UIManager.singleton.CloseDialog("ResultsDialog2");
            VelvaLia.UIManager.singleton.ShowDialog("LootCrateDialog", null, null);
        }

    }
}
