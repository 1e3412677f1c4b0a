/*
 * Instantiates prefabs directly, given outright or resolved from an IPrefabMap by category and
 * name or at random, and also returns raw prefabs and their IESPBlueprint components without
 * instantiating. Every map-based method returns null when the map is null or finds nothing. The
 * instantiating lookups funnel into the virtual Get, so a subclass that overrides Get also changes
 * how they create objects.
 */
using UnityEngine;
using VelvaLia.Util.API;
using VelvaLia.Extentions;

namespace VelvaLia.Util.Impl
{

    public class TALDEVANPrefabFactory : IPrefabFactory
    {
        /// <summary>
        /// May be null; every lookup checks it before use.
        /// </summary>
        protected IPrefabMap m_prefabMap;

        public TALDEVANPrefabFactory(IPrefabMap prefabMap) {
            this.m_prefabMap = prefabMap;
        }

        /// <summary>
        /// Empty here; subclasses override it for startup work such as pre-filling pools.
        /// </summary>
        public virtual void LoadStartup() {
        }

        /// <summary>
        /// The instance keeps the prefab's own position and rotation.
        /// </summary>
        protected GameObject Create(GameObject prefab) {
            return GameObject.Instantiate(prefab);
        }

        protected GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation) {
            return Object.Instantiate(prefab, position, rotation);
        }

        /// <summary>
        /// Position defaults to the origin, while rotation comes from the prefab.
        /// </summary>
        public virtual GameObject Get(GameObject prefab, Vector3 position = default(Vector3)) {
            return Create(prefab, position, prefab.transform.rotation);
        }

        public virtual GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation) {
            return Create(prefab, position, rotation);
        }

        public virtual GameObject GetSpecific(
            string category,
            string name,
            Vector3 position = default(Vector3)
        ) {

            GameObject result = null;
            if (m_prefabMap != null) {
                GameObject prefab = m_prefabMap.GetPrefab(category, name);
                if (prefab != null) {
                    // Goes through the virtual Get, so an override decides whether the object is
                    // new or pooled.
                    result = Get(prefab, position, prefab.transform.rotation);
                }
            }

            return result;
        }

        public virtual GameObject GetSpecific(
            string category,
            string name,
            Vector3 position,
            Quaternion rotation
        ) {

            GameObject result = null;
            if (m_prefabMap != null) {
                GameObject prefab = m_prefabMap.GetPrefab(category, name);
                if (prefab != null) {
                    result = Get(prefab, position, rotation);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the prefab asset itself, not an instance; null without a map or a match.
        /// </summary>
        public virtual GameObject GetSpecificPrefab(
            string category,
            string name
        )
        {
            GameObject result = null;
            if (m_prefabMap != null)
            {
                result = m_prefabMap.GetPrefab(category, name);
            }
            return result;
        }

        /// <summary>
        /// Same as GetSpecific, but the prefab is drawn at random from the category.
        /// </summary>
        public virtual GameObject GetRandom(
            string category,
            Vector3 position = default(Vector3)
        ) {

            GameObject result = null;
            if (m_prefabMap != null) {
                GameObject prefab = m_prefabMap.GetRandomPrefab(category);
                if (prefab != null) {
                    result = Get(prefab, position, prefab.transform.rotation);
                }
            }

            return result;
        }

        public virtual GameObject GetRandom(
            string category,
            Vector3 position,
            Quaternion rotation
        ) {

            GameObject result = null;
            if ( m_prefabMap != null)
            {
                GameObject prefab = m_prefabMap.GetRandomPrefab(category);
                if (  prefab != null)
                {
                    result = Get(prefab, position, rotation);
                }
            }

            return result;
        }

        /// <summary>
        /// Random counterpart of GetSpecificPrefab; no instance is made.
        /// </summary>
        public virtual GameObject GetRandomPrefab(string category)
        {
            GameObject result = null;
            if (m_prefabMap != null)
            {
                result = m_prefabMap.GetRandomPrefab(category);
            }
            return result;
        }
    
        /// <summary>
        /// Queries the prefab itself, so reading a blueprint never creates an instance.
        /// </summary>
        public IESPBlueprint GetBlueprint(GameObject prefab)
        {
            return prefab.GetInterface<IESPBlueprint>();
        }

        public IESPBlueprint GetSpecificBlueprint(string category, string name)
        {
            IESPBlueprint result = null;
            if (m_prefabMap != null)
            {
                GameObject prefab = m_prefabMap.GetPrefab(category, name);
                if (prefab != null)
                {
                    result = prefab.GetInterface<IESPBlueprint>();
                }
            }
            return result;
        }

        /// <summary>
        /// Each call may inspect a different prefab, since the choice is random.
        /// </summary>
        public IESPBlueprint GetRandomBlueprint(string category)
        {
            IESPBlueprint result = null;
            if (m_prefabMap != null)
            {
                GameObject prefab = m_prefabMap.GetRandomPrefab(category);
                if (prefab != null)
                {
                    result = prefab.GetInterface<IESPBlueprint>();
                }
            }

            return result;
        }

        /// <summary>
        /// Plain destruction path; the pooling subclass falls back to it for objects without an
        /// IPoolable.
        /// </summary>
        public virtual void Exterminate(GameObject toDestroy, float _delay)
        {
            TALDEVANGameObject.Exterminate(toDestroy, _delay);
        }

    }
}
