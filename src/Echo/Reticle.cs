/*
 * Moves a UI marker over the current target's screen position and steps it through sprite stages
 * while the player car has line of sight to the target. Line of sight is rechecked on a timer by a
 * ray on the AiCar layer. Each frame the stage timer fills toward the current stage's duration
 * with sight and drains back without it. Update does nothing until both the player car and a
 * target exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using VelvaLia.Extentions;

namespace Echo
{
    public class Reticle : MonoBehaviour
    {
        [SerializeField] private float          m_range = 50.0f;
        /// <summary>
        /// Seconds between line-of-sight checks. At zero or below, the check runs every frame.
        /// </summary>
        [SerializeField] private float          m_losRefreshInterval;
        /// <summary>
        /// Must hold at least one stage, because m_currStage indexes into it.
        /// </summary>
        [SerializeField] private List<Stage>    m_stages;

        private bool                            m_hasLos;
        private float                           m_losRefreshTimer;
        private float                           m_stageTimer;
        private int                             m_currStage;

        [System.Serializable]
        private class Stage
        {
            public Sprite   sprite;
            public float    duration;
        }

        private void        Update()
        {
            if (EchoServiceLocator.singleton.PlayerCar == null || EchoServiceLocator.singleton.Target == null)
            {
                return;
            }

            UpdateLos();
            UpdateStage();
            UpdateReticlePos();
        }

        private void        UpdateLos()
        {
            m_losRefreshTimer -= Time.deltaTime;

            if (m_losRefreshTimer <= 0.0f)
            {
                Vector3 playerPos = EchoServiceLocator.singleton.PlayerCar.gameObject.GetColliderPosition();
                Vector3 targetPos = EchoServiceLocator.singleton.Target.GetColliderPosition();
                Vector3 toVec = targetPos - playerPos;
                toVec.Normalize();

                m_hasLos = false;
                RaycastHit hit;

                // Only the AiCar layer is tested, and the first collider hit must be the target's
                // own object. Another AI car in the way therefore blocks sight, while other layers
                // do not.
                if (Physics.Raycast(playerPos, toVec, out hit, m_range, LayerMask.GetMask("AiCar")))
                {
                    m_hasLos = (hit.collider.gameObject.GetInstanceID() == EchoServiceLocator.singleton.Target.GetInstanceID());
                }

                m_losRefreshTimer = m_losRefreshInterval;
            }
        }

        /// <summary>
        /// For example, with durations 0.5, 0.5 and 1, sight advances the sprite after 0.5 s and
        /// again after another 0.5 s. The timer then rests at 1 on the last stage. Without sight,
        /// the timer drains, and at zero the stage steps back with the timer set to the previous
        /// stage's full duration.
        /// </summary>
        private void        UpdateStage()
        {
            if (m_hasLos)
            {
                m_stageTimer += Time.deltaTime;

                // Clamping to the duration lets the exact equality test below fire at the end of a
                // stage.
                if (m_stageTimer > m_stages[m_currStage].duration)
                {
                    m_stageTimer = m_stages[m_currStage].duration;
                }

                if (m_currStage < (m_stages.Count - 1))
                {
                    if (m_stageTimer == m_stages[m_currStage].duration)
                    {
                        m_stageTimer = 0.0f;
                        m_currStage++;
                        GetComponent<Image>().sprite = m_stages[m_currStage].sprite;
                    }
                }
            }
            else
            {
                m_stageTimer -= Time.deltaTime;

                if (m_stageTimer < 0.0f)
                {
                    m_stageTimer = 0.0f;
                }
                
                if (m_currStage > 0)
                {
                    if (m_stageTimer == 0.0f)
                    {
                        m_stageTimer = m_stages[m_currStage - 1].duration;
                        m_currStage--;
                        GetComponent<Image>().sprite = m_stages[m_currStage].sprite;
                    }
                }
            }
        }

        private void        UpdateReticlePos()
        {
            if (Camera.main == null)
            {
                return;
            }

            Vector3 targetPos = EchoServiceLocator.singleton.Target.GetColliderPosition();
            Vector3 reticlePos = Camera.main.WorldToScreenPoint(targetPos);
            // The screen depth is dropped so the marker sits on the canvas plane. A target behind
            // the camera projects to a mirrored point, so the marker is hidden until it is in front.
            GetComponent<Image>().enabled = reticlePos.z > 0.0f;
            Vector3 newReticlePos = new Vector3(reticlePos.x, reticlePos.y, 0);
            GetComponent<RectTransform>().position = newReticlePos;
        }
    }
}
