/*
 * Runs a targeting mode in which, on a kActivateTAT signal, the main camera is swapped for a
 * separate targeting camera, time is slowed, and the player spreads the inherited managed shots
 * across the target's weapon launchers before they fire. OnActivateTAT starts a session by calling
 * OnTargetSet, which spawns the camera and subscribes the per-session input and bullet-time
 * signals, and then enters BLEND_IN. Update drives the state machine. BLEND_IN and BLEND_OUT each
 * end only once both the camera interpolation and the bullet-time completion signal are done.
 * INTERACT accepts left/right cycling and selection, and kDeactivateTAT fires the shots and blends
 * back out to DISABLED. Clear removes the per-session subscriptions and the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Echo 
{
    public class TATFireManager : FireManager
    {
        /// <summary>
        /// A fresh instance is spawned in every OnTargetSet, and its field of view at spawn becomes
        /// the value the blend-in ends at.
        /// </summary>
        [SerializeField] private GameObject m_tatCameraPrefab = null;

        /// <summary>
        /// Gates every entry point: activation only proceeds from DISABLED, while selection and
        /// deactivation only act in INTERACT.
        /// </summary>
        private TATState m_state;
        /// <summary>
        /// Counts shots not yet assigned to a launcher. It starts at the managed shot count, and
        /// selection moves shots between it and m_targetSelected, so their sum stays equal to that
        /// count.
        /// </summary>
        private int m_remainingShots;

        private TATUIManager m_tatUIManager;
        private Camera m_tatCamera;
        private Camera m_gameCamera;

        /// <summary>
        /// Holds the world bend captured when a session starts. It is faded to zero on blend-in and
        /// restored on blend-out or in OnDisable.
        /// </summary>
        private Vector3 m_worldBend;
        /// <summary>
        /// Holds the camera pose at the start of a between-launchers move or a blend-out, used as
        /// the Lerp/Slerp origin.
        /// </summary>
        private Vector3 m_startBlendPos;
        private Quaternion m_startBlendRot;
        /// <summary>
        /// Holds the targeting camera's field of view: the blend-in ends at it and the blend-out
        /// starts from it.
        /// </summary>
        private float m_blendToFov;
        /// <summary>
        /// Counts unscaled seconds since the current blend began, so blends keep real-time pace
        /// while bullet time slows the game.
        /// </summary>
        private float m_blendTimer;

        [SerializeField] private float m_blendInTime = 1.0f;
        [SerializeField] private float m_blendBetweenTime = 1.0f;
        [SerializeField] private float m_blendOutTime = 1.0f;

        /// <summary>
        /// Set by the bullet-time completion signals. Together with m_camBlendComplete, it decides
        /// when BLEND_IN or BLEND_OUT ends.
        /// </summary>
        private bool m_btBlendComplete;
        private bool m_camBlendComplete;

        /// <summary>
        /// Holds only the launchers under the target that have a TATViewLoc, indexed in parallel
        /// with m_targetSelected.
        /// </summary>
        private WeaponLauncher[] m_targetLaunchers;
        /// <summary>
        /// Holds the shots assigned per launcher. For example, 3 managed shots with assignments
        /// {2,1} fire shots 0 and 1 at launcher 0 and shot 2 at launcher 1.
        /// </summary>
        private int[] m_targetSelected;
        private int m_targetLauncherIdx;

        /// <summary>
        /// The activate/deactivate subscriptions live for the whole component, while the
        /// per-session ones are added in OnTargetSet and removed in Clear.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            // Signals
            EchoSignalManager.Instance.SubscribeToSignal("kActivateTAT", OnActivateTAT);
            EchoSignalManager.Instance.SubscribeToSignal("kDeactivateTAT", OnDeactivateTAT);
        }

        /// <summary>
        /// Mirrors Awake so the two component-lifetime handlers are dropped with the component.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            // Signals
            EchoSignalManager.Instance.UnsubscribeToSignal("kActivateTAT", OnActivateTAT);
            EchoSignalManager.Instance.UnsubscribeToSignal("kDeactivateTAT", OnDeactivateTAT);
        }

        /// <summary>
        /// Dropping to DISABLED here lets a later kActivateTAT start over. Clear also removes the
        /// per-session signal subscriptions. A session still on the targeting camera first gives
        /// the view, the world bend and normal time back to the game.
        /// </summary>
        void OnDisable()
        {
            if (m_tatCamera != null && m_tatCamera.enabled && m_gameCamera != null)
            {
                m_gameCamera.enabled = true;
                BenderRTController benderCtrl = m_gameCamera.GetComponent<BenderRTController>();
                if (benderCtrl != null)
                {
                    benderCtrl.enabled = true;
                }
                VacuumShaders.CurvedWorld.CurvedWorld_Controller.get.SetBend(m_worldBend);
                VelvaLia.Util.Impl.TALDEVANBulletTime.ActivateOut(0.01f, 0.05f);
            }
            m_state = TATState.DISABLED;
            Clear();
        }

        /// <summary>
        /// On "End Game" while the targeting camera is live, this hands the view back to the game
        /// camera and returns to READY. Other states are ignored, and the handler is only
        /// subscribed during a session.
        /// </summary>
        void OnStateChanged(string state)
        {
            if (state == "End Game")
            {
                if (m_tatCamera != null && m_tatCamera.enabled)           
                {
                    m_gameCamera.enabled = true;
                    BenderRTController benderCtrl = m_gameCamera.GetComponent<BenderRTController>();
                    if (benderCtrl != null)
                    {
                        benderCtrl.enabled = true;
                    }

                    ResetTargeting();
                    SetState(TATState.READY);
                }
            }
        }
        /// <summary>
        /// Destroys the targeting camera and drops the per-session subscriptions. It runs at the
        /// start of each OnTargetSet and from OnDisable, so a new session does not add its handlers
        /// on top of the previous one's.
        /// </summary>
        public void Clear()
        {
            if (m_tatCamera != null)
            {
                VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_tatCamera.gameObject, 0.0f);
                m_tatCamera = null;
            }
            EchoSignalManager.Instance.UnsubscribeToSignal("BulletTimeInComplete", OnBulletTimeBlendInComplete);
            EchoSignalManager.Instance.UnsubscribeToSignal("BulletTimeOutComplete", OnBulletTimeBlendOutComplete);

            EchoInputSignalManager.Instance.UnsubscribeToSignal<float>("MoveLeft", SelectNextLeft);
            EchoInputSignalManager.Instance.UnsubscribeToSignal<float>("MoveRight", SelectNextRight);
            EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetStateTrigger", OnStateChanged);
        }

        /// <summary>
        /// Resets to DISABLED, then looks the target up by object name. Only when the target is
        /// found does it spawn the camera, subscribe, reset counts and go READY, so OnActivateTAT
        /// reads READY as "target found".
        /// </summary>
        public void OnTargetSet()
        {
            Clear();
            SetState(TATState.DISABLED);

            m_target = GameObject.Find("BossCream_AI");
            if (m_target != null)
            {
                if (m_tatCamera != null)
                {
                    GameObject.DestroyImmediate(m_tatCamera.gameObject);
                    m_tatCamera = null;
                }

                // Takes the Camera component from the spawned prefab. OnActivateTAT later enables
                // it and reads its field of view as the blend-in goal.
                GameObject tatCameraObj = GameObject.Instantiate(m_tatCameraPrefab);
                m_tatCamera = tatCameraObj.GetComponent<Camera>();
              
                EchoSignalManager.Instance.SubscribeToSignal("BulletTimeInComplete", OnBulletTimeBlendInComplete);
                EchoSignalManager.Instance.SubscribeToSignal("BulletTimeOutComplete", OnBulletTimeBlendOutComplete);

                EchoInputSignalManager.Instance.SubscribeToSignal<float>("MoveLeft", SelectNextLeft);
                EchoInputSignalManager.Instance.SubscribeToSignal<float>("MoveRight", SelectNextRight);

                EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnStateChanged);

                ResetTargeting();
                SetState(TATState.READY);             
            }
        }

        /// <summary>
        /// Refills the remaining shots from the managed shot list and hides the targeting camera.
        /// It does not clear m_targetSelected, which OnActivateTAT reallocates for each session.
        /// </summary>
        private void ResetTargeting()
        {
            m_remainingShots = m_managedShots.Count;
            m_tatUIManager.SetRemainingText(m_remainingShots);
            m_btBlendComplete = false;
            m_camBlendComplete = false;
            m_tatCamera.enabled = false;
        }

        /// <summary>
        /// Every transition goes through here, so the UI always matches m_state.
        /// </summary>
        private void SetState(TATState state)
        {
            m_state = state;
            m_tatUIManager.SetUIForState(state);
        }

        /// <summary>
        /// Walks the launchers in order and consumes managed shots sequentially, so a null entry
        /// still uses up its slot and the launcher it was assigned to gets one fewer shot.
        /// </summary>
        private void LaunchProjectiles()
        {
            int managedShotIdx = 0;
            float timeOffset = 0.0f;

            for  (int launcherIdx = 0; launcherIdx < m_targetSelected.Length; launcherIdx++)
            {
                for (int shotIdx = 0;shotIdx < m_targetSelected[launcherIdx];shotIdx++)
                {
                    if (m_managedShots[managedShotIdx] != null)
                    {
                        m_managedShots[managedShotIdx].Fire(m_targetLaunchers[launcherIdx].gameObject);
                    }
                    managedShotIdx++;
                    timeOffset += 0.2f;
                }
            }
        }

        /// <summary>
        /// Acts like a toggle. With shots left, each press adds one shot to the current launcher.
        /// With none left, a press returns all of the current launcher's shots to the pool. For
        /// example, with A=2, B=1 and 0 remaining, pressing on A gives remaining 2 and A 0.
        /// </summary>
        public void OnTATTargetSelected()
        {
            if (m_remainingShots > 0)
            {
                m_remainingShots--;
                m_tatUIManager.SetRemainingText(m_remainingShots);
                m_targetSelected[m_targetLauncherIdx]++;
                m_tatUIManager.SetAssignedText(m_targetSelected[m_targetLauncherIdx]);
                m_tatUIManager.SetSelectButtonSelected(true);
            }
            else
            {
                m_remainingShots += m_targetSelected[m_targetLauncherIdx];
                m_tatUIManager.SetRemainingText(m_remainingShots);
                m_targetSelected[m_targetLauncherIdx] = 0;
                m_tatUIManager.SetAssignedText(m_targetSelected[m_targetLauncherIdx]);
                m_tatUIManager.SetSelectButtonSelected(false);

            }
         }

        /// <summary>
        /// Needs an object tagged "TAT UI" and a target with at least one launcher that has a
        /// TATViewLoc. Without a found target the state stays DISABLED; with a target but no such
        /// launcher it stays READY.
        /// </summary>
        public void OnActivateTAT()
        {
            if (m_state!= TATState.DISABLED)
            {
                return;
            }

            GameObject tatUIObj = GameObject.FindGameObjectWithTag("TAT UI");
            if (tatUIObj != null)
            {
                m_tatUIManager = tatUIObj.GetComponent<TATUIManager>();

                OnTargetSet();

                if (m_state == TATState.READY)
                {
                    m_targetLauncherIdx = 0;
                    List<WeaponLauncher> launchers = m_target.GetComponentsInChildren<WeaponLauncher>().ToList();
                    m_targetLaunchers = launchers.FindAll(x => x.TATViewLoc != null).ToArray();

                    if (m_targetLaunchers.Length > 0)
                    {
                        m_targetSelected = new int[m_targetLaunchers.Length];

                        // The main camera is captured here, and the blends and restores use this
                        // reference.
                        m_gameCamera = Camera.main;
                        m_gameCamera.enabled = false;

                        m_worldBend = VacuumShaders.CurvedWorld.CurvedWorld_Controller.get.GetBend();

                        BenderRTController benderCtrl = m_gameCamera.GetComponent<BenderRTController>();
                        if (benderCtrl != null)
                        {
                            benderCtrl.enabled = false;
                        }
                        m_tatCamera.enabled = true;


                        // The targeting camera starts exactly at the game camera pose, so the
                        // blend-in begins without a visible jump.
                        m_tatCamera.transform.position = m_gameCamera.transform.position;
                        m_tatCamera.transform.rotation = m_gameCamera.transform.rotation;
                        m_blendToFov = m_tatCamera.fieldOfView;

                        m_blendTimer = 0.0f;
                        m_btBlendComplete = false;
                        m_camBlendComplete = false;
                         
                        SetState(TATState.BLEND_IN);

                        // Bullet time blends in separately, and its BulletTimeInComplete signal
                        // sets m_btBlendComplete.
                        VelvaLia.Util.Impl.TALDEVANBulletTime.ActivateIn(0.0f, 0.01f, 0.05f);
                    }
                }
            }              
        }

        /// <summary>
        /// Acts only from INTERACT, so a request mid-blend is ignored. Shots fire right away while
        /// the camera is still blending out.
        /// </summary>
        public void OnDeactivateTAT()
        {
            if (m_state == TATState.INTERACT)
            {    
                // The blend-out starts from wherever the camera currently is, which is the
                // selected launcher's view.
                m_startBlendPos = m_tatCamera.transform.position;
                m_startBlendRot = m_tatCamera.transform.rotation;
                m_blendToFov = m_tatCamera.fieldOfView;

                m_blendTimer = 0.0f;
                m_btBlendComplete = false;
                m_camBlendComplete = false;

                SetState(TATState.BLEND_OUT);   

                VelvaLia.Util.Impl.TALDEVANBulletTime.ActivateOut(0.01f, 0.05f);

                LaunchProjectiles();
            }
        }

        /// <summary>
        /// Wraps around the launcher list; for example, with 3 launchers index 2 moves to 0. It
        /// starts BLEND_BETWEEN from the current pose and leaves the bullet-time flag alone,
        /// because time stays slowed.
        /// </summary>
        public void SelectNextRight(float val)
        {
            if (!isActiveAndEnabled || m_target == null)
            {
                return;
            }

            if (m_state == TATState.INTERACT)
            {
                m_targetLauncherIdx++;
                if (m_targetLauncherIdx >= m_targetLaunchers.Length)
                {
                    m_targetLauncherIdx = 0;
                }

                WeaponLauncher launcher = m_targetLaunchers[m_targetLauncherIdx];
                // Steps again past any launcher without a view location, wrapping the same way.
                while (launcher.TATViewLoc == null)
                {
                    m_targetLauncherIdx++;
                    if (m_targetLauncherIdx >= m_targetLaunchers.Length)
                    {
                        m_targetLauncherIdx = 0;
                    }
                    launcher = m_targetLaunchers[m_targetLauncherIdx];
                }

                m_startBlendPos = m_tatCamera.transform.position;
                m_startBlendRot = m_tatCamera.transform.rotation;
                m_blendTimer = 0.0f;
                m_camBlendComplete = false;
                SetState(TATState.BLEND_BETWEEN);          
            }
        }

        /// <summary>
        /// Mirrors SelectNextRight in the other direction: index 0 wraps to the last launcher.
        /// </summary>
        public void SelectNextLeft(float val)
        {
            if (!isActiveAndEnabled || m_target == null)
            {
                return;
            }

            if (m_state == TATState.INTERACT)
            {
                m_targetLauncherIdx--;
                if (m_targetLauncherIdx < 0)
                {
                    m_targetLauncherIdx = m_targetLaunchers.Length - 1;
                }

                WeaponLauncher launcher = m_targetLaunchers[m_targetLauncherIdx];
                while (launcher.TATViewLoc == null)
                {
                    m_targetLauncherIdx--;
                    if (m_targetLauncherIdx < 0)
                    {
                        m_targetLauncherIdx = m_targetLaunchers.Length - 1;
                    }
                    launcher = m_targetLaunchers[m_targetLauncherIdx];
                }

                m_startBlendPos = m_tatCamera.transform.position;
                m_startBlendRot = m_tatCamera.transform.rotation;
                m_blendTimer = 0.0f;
                m_camBlendComplete = false;
                SetState(TATState.BLEND_BETWEEN);          
            }
        }

        /// <summary>
        /// The on-screen button only cycles rightward.
        /// </summary>
        public void OnTATNextButtonPressed()
        {
            SelectNextRight(1);
        }

        public override void Update()
        {
            base.Update();

            if (m_state == TATState.BLEND_IN)
            {
                // Both halves must be finished. If the camera finishes first, the else branch
                // holds it on the launcher view until the bullet-time signal arrives.
                if (m_btBlendComplete && m_camBlendComplete)
                {
                    SetState(TATState.INTERACT);

                    m_tatUIManager.SetSelectButtonSelected(m_targetSelected[m_targetLauncherIdx] > 0);
                    m_tatUIManager.SetAssignedText(m_targetSelected[m_targetLauncherIdx]);

                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("Blend In Complete");
                    }
                }
                else if (!m_camBlendComplete)
                {
                    // Uses unscaled time. For example, with m_blendInTime 1 and 0.25 s elapsed,
                    // interp is 0.25, the pose and field of view are a quarter of the way, and the
                    // bend is still three quarters of the original.
                    m_blendTimer += Time.unscaledDeltaTime;
                    float interp = Mathf.Clamp01(m_blendTimer / m_blendInTime);

                    WeaponLauncher launcher = m_targetLaunchers[m_targetLauncherIdx];

                    // Blends from the game camera's current pose, which can still be read while
                    // that camera is disabled.
                    m_tatCamera.transform.rotation = Quaternion.Slerp(m_gameCamera.transform.rotation, launcher.TATViewLoc.rotation, interp);
                    m_tatCamera.transform.position = Vector3.Lerp(m_gameCamera.transform.position, launcher.TATViewLoc.position, interp);
                    m_tatCamera.fieldOfView = Mathf.Lerp(m_gameCamera.fieldOfView, m_blendToFov, interp);

                    // The bend fades to zero, so the targeting view is shown without world
                    // curvature.
                    Vector3 bend = Vector3.Lerp(m_worldBend, Vector3.zero, interp);
                    VacuumShaders.CurvedWorld.CurvedWorld_Controller.get.SetBend(bend);

                    if (interp >= 1.0f)
                    {
                        m_camBlendComplete = true;
                    }
                }
                else
                {
                    WeaponLauncher launcher = m_targetLaunchers[m_targetLauncherIdx];
                    m_tatCamera.transform.position = launcher.TATViewLoc.position;
                    m_tatCamera.transform.rotation = launcher.TATViewLoc.rotation;
                }               
            }
            else if (m_state == TATState.BLEND_OUT)
            {
                // The bend is already back to m_worldBend from the final blend step, and
                // ResetTargeting disables the targeting camera after the game camera is
                // re-enabled.
                if (m_btBlendComplete && m_camBlendComplete)
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("Blend Out Complete");
                    }
                    m_gameCamera.enabled = true;
                    BenderRTController benderCtrl = m_gameCamera.GetComponent<BenderRTController>();
                    if (benderCtrl != null)
                    {
                        benderCtrl.enabled = true;
                    }

                    ResetTargeting();
                    SetState(TATState.DISABLED);
                }
                else if (!m_camBlendComplete)
                {
                    m_blendTimer += Time.unscaledDeltaTime;
                    // Mirrors the blend-in, timed by m_blendOutTime and running from the stored
                    // start pose back to the game camera.
                    float interp = Mathf.Clamp01(m_blendTimer / m_blendOutTime);

                    WeaponLauncher launcher = m_targetLaunchers[m_targetLauncherIdx];

                    m_tatCamera.transform.rotation = Quaternion.Slerp(m_startBlendRot, m_gameCamera.transform.rotation, interp);
                    m_tatCamera.transform.position = Vector3.Lerp(m_startBlendPos, m_gameCamera.transform.position, interp);
                    m_tatCamera.fieldOfView = Mathf.Lerp(m_blendToFov, m_gameCamera.fieldOfView, interp);

                    Vector3 bend = Vector3.Lerp(Vector3.zero, m_worldBend, interp);
                    VacuumShaders.CurvedWorld.CurvedWorld_Controller.get.SetBend(bend);

                    if (interp >= 1.0f)
                    {
                        m_camBlendComplete = true;
                    }
                } 
                else
                {
                    m_tatCamera.transform.position = m_gameCamera.transform.position;
                    m_tatCamera.transform.rotation = m_gameCamera.transform.rotation;
                }
            }
            else if (m_state == TATState.BLEND_BETWEEN)
            {
                // BLEND_BETWEEN ends on the camera alone, with no bullet-time wait, and returns to
                // INTERACT showing the new launcher's assignment.
                m_blendTimer += Time.unscaledDeltaTime;
                float interp = Mathf.Clamp01(m_blendTimer / m_blendBetweenTime);

                WeaponLauncher launcher = m_targetLaunchers[m_targetLauncherIdx];

                m_tatCamera.transform.rotation = Quaternion.Slerp(m_startBlendRot, launcher.TATViewLoc.rotation, interp);
                m_tatCamera.transform.position = Vector3.Lerp(m_startBlendPos, launcher.TATViewLoc.position, interp);
            
                if (interp >= 1.0f)
                {
                    m_camBlendComplete = true;
                    SetState(TATState.INTERACT);

                    m_tatUIManager.SetSelectButtonSelected(m_targetSelected[m_targetLauncherIdx] > 0);
                    m_tatUIManager.SetAssignedText(m_targetSelected[m_targetLauncherIdx]);
                }
            }
        }

        /// <summary>
        /// Both completion handlers set the same flag; the current state decides which blend it
        /// ends, and each blend clears the flag when it starts.
        /// </summary>
        void OnBulletTimeBlendInComplete()
        {
            m_btBlendComplete = true;
        }

        void OnBulletTimeBlendOutComplete()
        {
            m_btBlendComplete = true;
        }
    }
}
