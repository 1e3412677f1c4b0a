/*
 * Runs the end-of-run results screen, which a PlayMaker state machine sequences. OnShow copies the
 * last session's stats from StatsManager into fields, labels and FSM variables, then sends
 * BeginResults. Nothing in this class calls the public methods; they animate totals and bars and
 * hand off to the restart, menu or loot dialogs. The experience bar runs as a chain:
 * SetExperienceDoIt tweens toward the total, and a full bar goes through SetExperienceRollover and
 * the timed Part2 and Part3 steps, which raise the level and call SetExperienceDoIt again with the
 * leftover points, until a partly filled bar ends in SetExperienceDone, which counts bonus coins
 * and reveals the OK button.
 */
using UnityEngine;
using DG.Tweening;
using VelvaLia;
using UnityEngine.UI;
using HutongGames.PlayMaker;

namespace Echo
{
	public class ResultsDialog2Controller : UIDialogBase 
	{
        /// <summary>
        /// Snapshot of StatsManager.LastSessionStats taken in OnShow; every other field below is
        /// seeded from it.
        /// </summary>
        SessionStatsEarnedData m_lastSession;

        public PlayMakerFSM m_fsm;
		public PlayMakerFSM m_messageFsm;
		
		public GameObject m_lootPrizeFx;
		public Transform m_lookPrizeFxParent;
				
		public Transform m_barAnim;
		public Slider m_bar;
		
		public GameObject m_levelUpText;

		public GameObject m_okButton;
				
		/// <summary>
		/// Set by the first rollover and cleared by SetExperience; ResultsLootButtonPressed ignores
		/// presses while it is false.
		/// </summary>
		bool m_hasLoot = false;

		public Text m_barxpText;
		public Text m_levelText;
        public Text m_highScoreText;
        public Text m_scoreTotalText;

        /// <summary>
        /// Coins held before the run; SetExperienceDone counts up from this by m_bonusCoins.
        /// </summary>
        int m_baseCoins;
        int m_bonusCoins;

        public Text m_coinsText;
        public Text m_bonusCoinsText;
        public GameObject m_bonusCoinEffect;

		int m_level;
		int m_experience;
		/// <summary>
		/// Experience not yet shown on the bar; each rollover subtracts the part used to fill the
		/// current level.
		/// </summary>
		int m_experienceEarned;
		/// <summary>
		/// Points needed for m_level, refreshed from StatsManager whenever the level advances.
		/// </summary>
		int m_experienceGoal;
        int m_highScore;

		int m_scoreTotal;

        /// <summary>
        /// World-space ends of the bar, used to place the sizzle effect and as the start and end of
        /// the lightning bolts.
        /// </summary>
        public Transform m_BarStart;
        public Transform m_BarEnd;

        public GameObject m_electricBarSizzle;
        public GameObject m_electricBarBurst;

		public override void OnShow(object parameter)
		{
            AndroidJavaClass jc = new AndroidJavaClass("com.hwgame.pro.MainActivity");

            jc.CallStatic("ShowMsg", "111");

            base.OnShow(null);

            StatsManager statsMan = EchoServiceLocator.singleton.StatsManager;

            m_lastSession = statsMan.LastSessionStats;

            m_highScore = m_lastSession.prevHighScore;
            m_level = m_lastSession.baseExpLevel;
            m_experience = m_lastSession.baseExpPtsLevel;
			// Destruction and mission experience are added here, so the bar animates both.
			m_experienceEarned = m_lastSession.expPtsFromDestructionEarned + m_lastSession.expPtsFromMissionsEarned;
			m_experienceGoal = ExpNeededForNextLevel(m_level);

			int distance = m_lastSession.distanceTraveled;
			int kills = m_lastSession.destructionScore;
			int bonus = m_lastSession.bonusScore;
			// For example, 1,200 distance plus 300 destruction plus 50 bonus gives a total of
			// 1,550.
			m_scoreTotal = distance + kills + bonus;

            m_baseCoins = m_lastSession.baseCoins;
            m_bonusCoins = m_lastSession.coinsEarned;

            // The bonus label stays hidden at "+ 0" until SetExperienceDone finds a nonzero coin
            // bonus.
            m_bonusCoinsText.gameObject.SetActive(false);
            m_bonusCoinsText.text = "+ 0";

            m_coinsText.text = m_baseCoins.ToString("N0");

            // Hidden until ShowOKButton, which runs only at the end of the experience and coin
            // animations.
            m_okButton.SetActive(false);

			int b_kills = m_lastSession.expPtsFromDestructionEarned;
			int b_missions = m_lastSession.expPtsFromMissionsEarned;
			int b_total = b_kills + b_missions;

            m_barxpText.text = string.Format("{0} / {1}", m_experience, m_experienceGoal);
			m_levelText.text = m_level.ToString();

			// With 80 points toward a goal of 100, the bar starts at 0.8.
			m_bar.value = CalcBarPercent();

			m_levelUpText.SetActive(false);

            m_electricBarSizzle.SetActive(false);
            m_electricBarBurst.SetActive(false);

			// Replaces any inspector value with the PlayMakerFSM on this GameObject; the variable
			// names below must exist in that FSM.
			m_fsm = GetComponent<PlayMakerFSM>();

			m_fsm.FsmVariables.GetFsmInt("highScore").Value = m_highScore;

			m_fsm.FsmVariables.GetFsmInt("scoreDistance").Value = distance;
			m_fsm.FsmVariables.GetFsmInt("scoreEnemies").Value = kills;
			m_fsm.FsmVariables.GetFsmInt("scoreTotal").Value = m_scoreTotal;

			m_fsm.FsmVariables.GetFsmInt("xpEnemies").Value = b_kills;
			m_fsm.FsmVariables.GetFsmInt("xpMissions").Value = b_missions;
			m_fsm.FsmVariables.GetFsmInt("xpTotal").Value = b_total;

            string[] messages = { "你赢了一个战利品箱!", "", "" };
		
			// The message FSM gets all three entries, so its count is 3 even though two entries
			// are empty.
			m_messageFsm.FsmVariables.GetFsmArray("messages").Values = messages;
			m_messageFsm.FsmVariables.GetFsmInt("messageCount").Value = messages.Length;
			// Drives the FSM's level-up branch; like StatsManager and SetExperienceDoIt, landing
			// exactly on the goal is a rollover.
			m_fsm.FsmVariables.GetFsmBool("rollover").Value = (m_experience + m_experienceEarned) >= m_experienceGoal;

			// Sent after every FSM variable is written, so the states entered by BeginResults read
			// the filled values.
			m_fsm.SendEvent( "BeginResults" );

			EchoServiceLocator.singleton.SoundManager.StartBackgroundMusic( "UI Music" );			
			EchoServiceLocator.singleton.SoundManager.MenuSnapshot.TransitionTo( 1.0f );


            AndroidJavaClass jc2 = new AndroidJavaClass("com.hwgame.pro.MainActivity");

            jc2.CallStatic("ShowMsg", "2222");
		}
		
		float CalcBarPercent()
		{
			// Plain float division of current points by the goal, giving the bar's 0 to 1 fill.
			return (float)m_experience / (float)m_experienceGoal;
		}

        int ExpNeededForNextLevel( int _level )
		{
            return EchoServiceLocator.singleton.StatsManager.GetExperienceNeededForLevel( _level );
		}
		
		public void SpawnLootParticle()
		{
			// Setting transform.parent keeps the world position, so the local position and scale
			// are zeroed afterwards and the effect grows from nothing to 6 over one second.
			GameObject lootFx = Instantiate(m_lootPrizeFx);
			
			lootFx.transform.parent = m_lookPrizeFxParent;
			
			lootFx.transform.localPosition = Vector3.zero;
			lootFx.transform.localScale = Vector3.zero;
			
			lootFx.transform.DOScale( 6, 1.0f );
		}
		
		public void ResultsPlayButtonPressed()
		{
			// Moves the FSM straight into LeaveResults; the work of leaving is in
			// ResultsPlayButtonPressedDoIt.
			m_fsm.SetState( "LeaveResults" );
		}
		
		public void ResultsPlayButtonPressedDoIt()
		{
			// Emits the restart signals, closes the dialog, then sets timeScale back to 1.
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Player Restart"); // restart the game
			EchoSignalManager.Instance.EmitSignal("PrepForGameRestart"); // prep for a game restart
			EchoSignalManager.Instance.EmitSignal("StartGame");
			VelvaLia.UIManager.singleton.CloseDialog( "ResultsDialog2" );
			Time.timeScale = 1.0f;
		}
		
		public void ResultsDoneButtonPressed()
		{
			m_fsm.SendEvent( "LeaveResults" );
		}
		
		public void ResultsDoneButtonPressedDoIt()
		{
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game Complete"); // return to main menu
			Time.timeScale = 1.0f;
			VelvaLia.UIManager.singleton.CloseDialog( "ResultsDialog2" );
		}
		
		
		public void ResultsLootButtonPressed()
		{		
			// No loot event is sent until a rollover has set m_hasLoot.
			if( m_hasLoot )
			{
				m_fsm.SendEvent( "HandleLootBox" );
			}
		}
		
		public void ResultsLootButtonPressedDoIt()
		{
			VelvaLia.UIManager.singleton.CloseDialog( "ResultsDialog2" );
			VelvaLia.UIManager.singleton.ShowDialog( "LootCrateDialog", null, null );
		}

		public void MakeBig( GameObject _target, float _duration )
		{
			Sequence s = DOTween.Sequence();
			s.Insert(0f, _target.transform.DOScale(1.3f, 0.2f).SetEase(Ease.InOutBack) );
			s.Insert(_duration, _target.transform.DOScale(1.0f, 0.2f).SetEase(Ease.InOutBack) );
			s.Play();

            EchoServiceLocator.singleton.SoundManager.PlayClip("Results countdowns", 128, 1F, false, true, true, true);
		}

		public void MakeBarBig( float _duration, bool _rollover )
		{
			Vector3 startScale = m_barAnim.transform.localScale;
			// On a rollover the bar holds its enlarged scale twice as long before shrinking back,
			// so a duration of 1 holds for 2 seconds.
			float time = _rollover ? _duration * 2.0f : _duration;

			Sequence s = DOTween.Sequence();
			s.Insert(0f, m_barAnim.DOScale(1.2f, 0.2f).SetEase(Ease.InOutBack) );
			s.Insert(time, m_barAnim.DOScale(startScale, 0.2f).SetEase(Ease.InOutBack) );
			s.Play();
		}

        public void PlaceElectricBarSizzle()
        {
            // Places the sizzle at the bar's fill point, for example halfway between the two ends
            // when the slider is 0.5.
            Vector3 elecPos = Vector3.Lerp( m_BarStart.transform.position, m_BarEnd.transform.position, m_bar.value );

            m_electricBarSizzle.transform.position = elecPos;

            // The loop sound plays only while the sizzle is showing, which SetExperienceDoIt
            // ensures before its first call.
            if( m_electricBarSizzle.activeSelf )
            {
                EchoServiceLocator.singleton.SoundManager.PlayClip("Results XP bar", 128, 1F, false, true, true, true);
            }
        }

		public void SetExperience()
		{
			// Clearing the flag first lets the first rollover in this pass fire the WonLoot
			// animation trigger.
			m_hasLoot = false;

			SetExperienceDoIt();
		}

		public void SetExperienceDoIt()
		{
            m_electricBarSizzle.SetActive(true);

            PlaceElectricBarSizzle();

            // The bar and counter tweens share this ID, so SetExperienceRollover can kill them
            // together.
            int id = gameObject.GetInstanceID();

			float scrollTime = 1.5f;

			int totalExperience = m_experience + m_experienceEarned;


			// A total equal to the goal is a level-up, as StatsManager records it.
			if( totalExperience >= m_experienceGoal )
			{
				// Goal 100, current 80 and 50 earned: the remainder is 20, so 30 points carry over
				// to the next level.
				int remainder = m_experienceGoal - m_experience;

				m_experienceEarned -= remainder;

				// The bar fills completely and then hands control to SetExperienceRollover.
				m_bar.DOValue( 1.0f, scrollTime, false).OnComplete(  SetExperienceRollover ).SetId( id ) ;

				// Counts the shown points up to the goal in step with the bar, redrawing the
				// labels and moving the sizzle each step.
				DOTween.To( ()=> m_experience, x=> 
                {
                    m_experience = x;

                    m_levelText.text = m_level.ToString();

                    m_barxpText.text = string.Format("{0} / {1}", m_experience.ToString("N0"), m_experienceGoal.ToString("N0") );

                    PlaceElectricBarSizzle();
                }, m_experienceGoal, scrollTime).SetId( id );
			}
			else
			{
				// With 30 carried points and a new goal of 120, the bar tweens to 0.25 and then
				// finishes in SetExperienceDone.
				float end = (float)totalExperience / (float)m_experienceGoal;
				
                m_bar.DOValue( end, scrollTime, false).OnComplete(  SetExperienceDone ).SetId( id ) ;

				DOTween.To( ()=> m_experience, x=> 
                {
                    m_experience = x;

                    m_levelText.text = m_level.ToString();

                    m_barxpText.text = string.Format("{0} / {1}", m_experience.ToString("N0"), m_experienceGoal.ToString("N0") );

                    PlaceElectricBarSizzle();
                }, totalExperience, scrollTime).SetId( id );
			}
		}

        public void SetExperienceDone()
        {
            m_electricBarSizzle.SetActive(false);
            m_electricBarBurst.SetActive(false);

            EchoServiceLocator.singleton.SoundManager.SetStopTimeForLoopingClip("Results XP bar", 0.0f);

            // A nonzero bonus, negative included, takes the animated branch; zero goes straight to
            // the OK button.
            if( m_bonusCoins != 0 )
            {
                int current = 0;
                int start = m_baseCoins;
                int end = m_baseCoins + m_bonusCoins;

                m_bonusCoinsText.transform.localScale = Vector3.zero;
                m_bonusCoinsText.gameObject.SetActive(true);

                m_bonusCoinEffect.SetActive(true);

                EchoServiceLocator.singleton.SoundManager.PlayClip("Looping Coin", 128, 1F, false, true, true, true);

                Sequence s = DOTween.Sequence();

                // Timeline: the bonus label grows and counts from 0 during the first 1.25 s and
                // settles by 1.5 s, then the coin label counts from base to base plus bonus
                // between 1.5 and 2.25 s and settles at 2.5 s.
                s.Insert(0f, m_bonusCoinsText.transform.DOScale(1.25f, 0.25f));
                s.Insert(0.25f, DOTween.To(() => current, x => { current = x; m_bonusCoinsText.text = string.Format("+ {0}", current.ToString("N0")); }, m_bonusCoins, 0.75f));
                s.Insert(1.25f, m_bonusCoinsText.transform.DOScale(1.0f, 0.25f));

                s.Insert(1.25f, m_coinsText.transform.DOScale(1.25f, 0.25f));
                s.Insert(1.5f, DOTween.To(() => start, x => { start = x; m_coinsText.text = start.ToString("N0"); }, end, 0.75f));
                s.Insert(2.25f, m_coinsText.transform.DOScale(1.0f, 0.25f));

                s.SetId(gameObject.GetInstanceID());

                // The OK button appears only once the whole coin sequence completes.
                s.OnComplete(ShowOKButton);

                s.Play();
            }
            else
            {
                ShowOKButton();
            }
        }

        void ShowOKButton()
        {
            m_bonusCoinEffect.SetActive(false);

            // Stops the coin loop started in SetExperienceDone; when there was no bonus, no coin
            // loop was started.
            EchoServiceLocator.singleton.SoundManager.SetStopTimeForLoopingClip("Looping Coin", 0.0f);

            m_okButton.SetActive(true);

            m_okButton.transform.localScale = Vector3.zero;
            m_okButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }
			
		private void SetExperienceRollover()
		{
            EchoServiceLocator.singleton.SoundManager.PlayClip("Level Up", 128, 1F, false, true, true, true);

            m_electricBarSizzle.SetActive(false);

			// Stops any tween still running under this instance ID without completing it, such as
			// the experience counter started alongside the bar.
			DOTween.Kill(gameObject.GetInstanceID(), false);

			// Only the first level-up in a pass fires WonLoot, so several rollovers do not
			// retrigger it.
			if( !m_hasLoot )
			{
				GetComponent<Animator>().SetTrigger("WonLoot");
			}

			m_hasLoot = true;

            m_electricBarBurst.SetActive(true);

			// Invoke looks the method up by name, so renaming SetExperiencePart2 breaks the chain.
			Invoke("SetExperiencePart2", 0.75f);
		}

		private void SetExperiencePart2()
		{
            // Four bolt sets go off 0.25 s apart, and Part3 follows 0.25 s after the last.
            CreateBoltSet();

            Invoke("CreateBoltSet", 0.25f);
            Invoke("CreateBoltSet", 0.50f);
            Invoke("CreateBoltSet", 0.75f);

			Invoke("SetExperiencePart3", 1.00f);
		}

		private void SetExperiencePart3()
		{	
            m_electricBarSizzle.SetActive(false);
            m_electricBarBurst.SetActive(false);

			// Starts the next level empty and fetches its goal before SetExperienceDoIt runs again
			// on the leftover m_experienceEarned.
			m_level += 1;
            
			m_experience = 0;

			m_experienceGoal = ExpNeededForNextLevel( m_level );
            
			m_bar.value = 0;

			SetExperienceDoIt();
		}
		
		public void UpdateTotalScore()
		{

			int score = 0;

			// Counts the total label from 0 to m_scoreTotal over one second, swapping in the
			// localized high-score text once the running value passes the previous best.
			DOTween.To( ()=> score, x=> 
			    {
                    score = x;

                    m_scoreTotalText.text = score.ToString("N0");

                    if( score > m_highScore )
                    {
                        string newHighScore = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_HIGH_SCORE");
						 
					    m_highScoreText.text = string.Format("{0} {1}", newHighScore, score.ToString("N0") );
                    }

				}, m_scoreTotal, 1.0f );
		}

        public void CreateBoltSet()
        {
            // Needs a ResultsLightning component on this GameObject; each call draws five bolts
            // across the full bar with no delay.
            ResultsLightning rl = GetComponent<ResultsLightning>();

            for (int i = 0; i < 5; i++)
            {
                rl.MakeLightning(m_BarStart.position, m_BarEnd.position, 0.0f);
            }
        }

	}
}
