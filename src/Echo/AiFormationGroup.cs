/*
 * Spawns a set of AI cars behind the player and on the far side of the road, then speeds them up
 * one at a time. SpawnGroup creates one car per entry in m_carFormations. Each car gets an
 * AiFormationBrain carrying that entry's blocks and a start delay, and is parented under this
 * object. Update then wakes the listed cars in order, one per second, by raising each one's speed
 * above the player's. FormationAiDied takes dead cars off the list, keeps the wake position in
 * step, and destroys the group once no cars remain.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    public class AiFormationGroup : MonoBehaviour
    {
        /// <summary>
        /// Serialized formation data that this class only passes on to AiFormationBrain and never
        /// reads itself.
        /// </summary>
        [System.Serializable]
        public class FormationBlock
        {
            public float lane;
            public float sepDistance;
            public float time;
        }
        [System.Serializable]
        public class FormationCarDesc
        {
            public GameObject m_carPrefab;
            public List<FormationBlock> m_info = new List<FormationBlock>();
        }
        /// <summary>
        /// Each car's start delay is its index times this value, so a value of 1 gives delays of 0,
        /// 1 and 2 seconds to three cars.
        /// </summary>
        public float _staggeredDelay = 1f;
        public float m_introTime = 2f;
        public List<FormationCarDesc> m_carFormations = new List<FormationCarDesc>();

        /// <summary>
        /// Live spawned cars in spawn order; Update reads it at m_wakeUpIndex and FormationAiDied
        /// removes entries from it.
        /// </summary>
        List<GameObject> m_fCars = new List<GameObject>();

        /// <summary>
        /// Index of the next car to wake; every car before it has already been sped up.
        /// </summary>
        int m_wakeUpIndex;
        float m_wakeUpTimer;

        public float IntroTime { get { return m_introTime; } }

        void Awake()
        {
        }

        void OnDestroy()
        {
        }

        public void SpawnGroup()
        {
            GameObject playCar = EchoServiceLocator.singleton.PlayerCar.gameObject;
            Vector3 pos = playCar.transform.position;
            float z = pos.z;

            // The base point is 20 feet left of centre and 20 feet behind the player's z,
            // converted to meters, at height zero.
            pos = new Vector3(-20 * MathHelper.FeetToMeters, 0, z - 20 * MathHelper.FeetToMeters);
            // When the player is left of centre the x is mirrored to +20 feet, so the cars always
            // appear on the side opposite the player.
            if (playCar.transform.position.x < 0)
            {
                pos.x = pos.x*-1f;
            }

            for (int i = 0; i < m_carFormations.Count; i++)
            {
                FormationCarDesc fcdesc = m_carFormations[i];
                // Every car starts from this same point.
                Vector3 spawnPos = pos;

                GameObject car = Instantiate(fcdesc.m_carPrefab, spawnPos, playCar.transform.rotation);
                car.AddComponent<AiFormationBrain>();
                AiFormationBrain fai = car.GetComponent<AiFormationBrain>();
                fai.enabled = true;
                fai.SetAiFormationBlocks(fcdesc.m_info);
                fai.SetFormationGroup(gameObject);

                CarScript cs = car.GetComponent<CarScript>();
                // Cars start at the player's speed, so they keep their spot behind the player
                // until Update wakes them.
                cs.Speed = EchoServiceLocator.singleton.PlayerCar.Speed;

                fai.SetStartSequenceDelay(i * _staggeredDelay);
                // Parenting to the group means destroying the group also removes any cars still
                // under it.
                car.transform.parent = gameObject.transform;
                m_fCars.Add(car);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Runs over the cars still alive; before SpawnGroup the list is empty and nothing wakes.
            if(m_wakeUpIndex >= m_fCars.Count)
                return;

            // The timer starts at zero, so the first car wakes on the first frame and each later
            // car one second after the one before it; three cars wake at about 0, 1 and 2 seconds.
            if (m_wakeUpTimer <= 0f)
            {
                GameObject carobj = m_fCars[m_wakeUpIndex];
                CarScript cs = carobj.GetComponent<CarScript>();
                cs.Speed = EchoServiceLocator.singleton.PlayerCar.Speed*1.25f;
                m_wakeUpTimer = 1f;
                m_wakeUpIndex++;
            }
            m_wakeUpTimer -= Time.deltaTime;
        }
        public void FormationAiDied(GameObject _fai)
        {
            // A car already woken leaves the list, so the wake index steps back with it.
            int index = m_fCars.IndexOf(_fai);
            // Example: list [A,B,C] with index 2 means A and B are awake; if B dies the index
            // drops to 1, the list becomes [A,C], and C is still next.
            if (index >= 0 && index < m_wakeUpIndex)
                m_wakeUpIndex--;
            m_fCars.Remove(_fai);
            if (m_fCars.Count == 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
