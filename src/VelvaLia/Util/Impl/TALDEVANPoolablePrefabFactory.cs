/*
 * Routes prefab requests to a shared TALDEVANPoolableManager when the prefab carries an IPoolable,
 * and to plain instantiation in the base factory otherwise. LoadStartup pre-fills the manager's
 * pools from the prefab map, so early requests take ready objects instead of growing pools.
 * Exterminate is the matching return path: it repools poolable objects rather than destroying
 * them.
 */
using UnityEngine;
using VelvaLia.Util.API;
using VelvaLia.Extentions;

namespace VelvaLia.Util.Impl
{

    public class TALDEVANPoolablePrefabFactory : TALDEVANPrefabFactory {
        /// <summary>
        /// Every poolable instance this factory creates, hands out or takes back passes through
        /// this manager.
        /// </summary>
        public TALDEVANPoolableManager m_poolableManager;

        /// <summary>
        /// Neither argument is checked; a null manager fails once LoadStartup pools something or a
        /// poolable prefab is requested or returned.
        /// </summary>
        public TALDEVANPoolablePrefabFactory(IPrefabMap prefabMap, TALDEVANPoolableManager poolableManager) : base(prefabMap) {
            this.m_poolableManager = poolableManager;
        }

        public override void LoadStartup()
        {
            // Prefabs filled here are pooled under their own prefab key. A later AddPoolablePrefab
            // for the same prefab is then skipped, because the key already exists.
            // Without a prefab map there is nothing to pool, as the base factory's lookups find nothing.
            if (m_prefabMap != null)
            {
                // Each map prefab with an IPoolable gets its initial count of inactive instances;
                // one using TALDEVANPoolable_Generic with the default _InitialPoolSize of 8 yields
                // 8 instances parked under the manager.
                foreach (var prefab in m_prefabMap.GetPrefabsWithComponent<IPoolable>())
                {
                    CreateAndPoolObjects(GetInitalPoolSizeFromPrefab(prefab), prefab);
                }
            }

            // Runs after pooling; the base version is an empty hook.
            base.LoadStartup();
        }

        /// <summary>
        /// Position defaults to the origin, not the prefab's position. Poolable objects are
        /// parented under the manager's transform, and the manager returns null when the pool is
        /// empty and the prefab's expand type is NONE.
        /// </summary>
        public override GameObject Get(GameObject prefab, Vector3 position = default(Vector3)) {

            if (prefab.GetInterface<IPoolable>() == null)
            {
                // Calling the base method directly instantiates a fresh object without re-entering
                // this override.
                return base.Get(prefab, position, prefab.transform.rotation);
            }

            return m_poolableManager.Get(prefab, position, prefab.transform.rotation, m_poolableManager.transform);
        }

        /// <summary>
        /// Same routing, with the caller's rotation.
        /// </summary>
        public override GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation) {

            if (prefab.GetInterface<IPoolable>() == null)
            {
                return base.Get(prefab, position, rotation);
            }

            return m_poolableManager.Get(prefab, position, rotation, m_poolableManager.transform);
        }

        /// <summary>
        /// Resolves the prefab from the map and then routes it as Get does; the result stays null
        /// without a map or a match.
        /// </summary>
        public override GameObject GetSpecific(
            string category,
            string name,
            Vector3 position = default(Vector3)
        ) {

            GameObject result = null;
            if (m_prefabMap != null) {
                GameObject prefab = m_prefabMap.GetPrefab(category, name);
                if (prefab != null)
                {
                    if (prefab.GetInterface<IPoolable>() == null)
                    {
                        return base.Get(prefab, position, prefab.transform.rotation);
                    }

                    return m_poolableManager.Get(prefab, position, prefab.transform.rotation, m_poolableManager.transform);
                }
            }

            return result;
        }

        public override GameObject GetSpecific(
            string category,
            string name,
            Vector3 position,
            Quaternion rotation)
        {

            GameObject result = null;
            if (m_prefabMap != null)
            {
                GameObject prefab = m_prefabMap.GetPrefab(category, name);
                if (prefab != null)
                {
                    if (prefab.GetInterface<IPoolable>() == null)
                    {
                        return base.Get(prefab, position, rotation);
                    }

                    return m_poolableManager.Get(prefab, position, rotation, m_poolableManager.transform);
                }
            }

            return result;
        }

        /// <summary>
        /// A random prefab is drawn first, so successive calls may be served from different pools
        /// or by plain instantiation.
        /// </summary>
        public override GameObject GetRandom(
            string category,
            Vector3 position = default(Vector3)
        )
        {

            GameObject result = null;
            if (m_prefabMap != null) {
                GameObject prefab = m_prefabMap.GetRandomPrefab(category);
                if (prefab != null)
                {
                    if (prefab.GetInterface<IPoolable>() == null)
                    {
                        return base.Get(prefab, position, prefab.transform.rotation);
                    }

                    return m_poolableManager.Get(prefab, position, prefab.transform.rotation, m_poolableManager.transform);
                }
            }

            return result;
        }

        public override GameObject GetRandom(
            string category,
            Vector3 position,
            Quaternion rotation)
        {

            GameObject result = null;
            if (m_prefabMap != null)
            {
                GameObject prefab = m_prefabMap.GetRandomPrefab(category);
                if (prefab != null)
                {
                    if (prefab.GetInterface<IPoolable>() == null)
                    {
                        return base.Get(prefab, position, rotation);
                    }

                    return m_poolableManager.Get(prefab, position, rotation, m_poolableManager.transform);
                }
            }

            return result;
        }

        /// <summary>
        /// Poolable objects are repooled after _delay instead of destroyed. The manager looks the
        /// prefab up in its live-object record, so an object it never handed out gets a null prefab
        /// and Pool destroys it. With a positive delay, the repool is dropped if the object was
        /// handed out again during the wait.
        /// </summary>
        public override void Exterminate(GameObject toDestroy, float _delay = 0.0f)
        {
            if (toDestroy.GetInterface<IPoolable>() == null)
            {
                base.Exterminate(toDestroy, _delay);
                return;
            }

            m_poolableManager.Repool(toDestroy, _delay);
        }


        /*------------------
        /* Int. functions for handling pool requests of "known type"
        ------------------*/

        public void CreateAndPoolObjects(int count, GameObject prefab) {
            //Add X amount of poolables
            for (int i = 0; i < count; ++i) {
                // Create keeps the prefab's own position and rotation. Passing fromLive false
                // stores the holder as not started and makes the manager call OnPoolCreate after
                // reparenting; a count of zero or less creates nothing.
                m_poolableManager.Pool(Create(prefab), prefab, false);
            }
        }

        /// <summary>
        /// Same as above, but each instance starts at the given position and rotation.
        /// </summary>
        private void CreateAndPoolObjects(int count, GameObject prefab, Vector3 position, Quaternion rotation) {
            //Add X amount of poolables
            for (int i = 0; i < count; ++i) {
                m_poolableManager.Pool(Create(prefab, position, rotation), prefab, false);
            }
        }

        /// <summary>
        /// Uses the first IPoolable the prefab yields and stops there; a prefab with none gets
        /// INCREMENT.
        /// </summary>
        private PoolExpandType GetPoolExpandTypeFromPrefab(GameObject prefab)
        {
            var poolExpandType = PoolExpandType.INCREMENT;
            foreach (IPoolable poolable in prefab.GetInterfaces<IPoolable>())
            {
                poolExpandType = poolable.GetPoolExpandType();
                break;
            }
            return poolExpandType;
        }

        /// <summary>
        /// Defaults to 1 without an IPoolable. A prefab reporting 0 starts with an empty pool, and
        /// on request it grows only under INCREMENT, since DOUBLE adds the initial size, which is
        /// 0.
        /// </summary>
        private int GetInitalPoolSizeFromPrefab(GameObject prefab)
        {
            int initialPoolSize = 1;
            foreach (IPoolable poolable in prefab.GetInterfaces<IPoolable>())
            {
                initialPoolSize = poolable.GetInitialPoolSize();
                break;
            }
            return initialPoolSize;
        }
    }
}
