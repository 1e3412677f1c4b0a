using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelvaLia.Util.API;
using VelvaLia.Extentions;

namespace VelvaLia.Util.Impl
{
    /// <summary>
    /// Pools instances per prefab: free instances sit in m_objectPool, handed-out ones are tracked
    /// in m_liveObjects, and returned ones in m_inactiveObjects. An instance is meant to be in
    /// exactly one of the pool list or the live set at a time.
    /// </summary>
    public class TALDEVANPoolableManager : MonoBehaviour {

        /// <summary>
        /// The poolable objects will be looked up from this list via their type
        /// pooled objects will be drawn from and reinserted into here
        /// </summary>
        public List<GameObject>  PoolablePrefabs = new List<GameObject>();

        /// <summary>
        /// Collection keyed by prefab with list of pooled objects as entries.
        /// This indicates what objects have been allocated
        /// </summary>
        private Dictionary< GameObject, List<PoolableHolder> > m_objectPool = new Dictionary< GameObject, List<PoolableHolder> >();

        /// <summary>
        /// Object's we've popped that are currently out and active.
        /// This is keyed by the object we pulled, with the value being the prefab that object was pooled from
        /// </summary>
        private Dictionary<GameObject, GameObject> m_liveObjects = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Object's we've pushed in that are inactive.
        /// This is keyed by the object we pushed, with the value being null, as we don't care where it's from at this point
        /// </summary>
        private Dictionary<GameObject, GameObject> m_inactiveObjects = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// How many times each object has been handed out, so a delayed repool can tell that its
        /// object was repooled and handed out again during the wait.
        /// </summary>
        private Dictionary<GameObject, int> m_getCounts = new Dictionary<GameObject, int>();

        /// <summary>
        /// Exposes the live dictionary itself, not a copy, so callers that modify it change the
        /// pool's state directly.
        /// </summary>
        public Dictionary<GameObject, List<PoolableHolder>> ObjectPool
        {
            get
            {
                return m_objectPool;
            }
        }

        /// <summary>
        /// isObjectPooledAndInactive
        /// </summary>
        /// <param name="obj">The object to check</param>
        public bool IsObjectPooledAndInactive(GameObject obj)
        {
            // Only objects that went out through Get and came back through Pool are recorded here.
            // Freshly created pool members never are, so this returns false for them.
            if (m_inactiveObjects.ContainsKey(obj))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Destroys every instance still sitting in a pool list, clears all tracking, then refills
        /// from PoolablePrefabs. Objects that are currently live are not destroyed. They are only
        /// forgotten, so a later Repool of them finds no prefab.
        /// </summary>
        public void FlushAndInitPool()
        {
            // Destroy any pooled lists or objects
            foreach (var itemList in m_objectPool)
            {
                foreach(var item in itemList.Value)
                {
                    // Destroy object
                    TALDEVANGameObject.Exterminate(item.PoolableObject, 0f);
                }
            }

            // Clearing must come after the destroy loop, because the loop iterates m_objectPool.
            m_liveObjects.Clear();
            m_inactiveObjects.Clear();
            m_objectPool.Clear();

            //Remerge any item to create in the pool
            for ( int i = 0; i < PoolablePrefabs.Count; ++i )
            {
                // Any prefab that was added at runtime through AddPoolablePrefab and is not in
                // PoolablePrefabs is not recreated here.
                CreateAndPoolObjects( GetInitalPoolSizeFromPrefab( PoolablePrefabs[i] ), PoolablePrefabs[i] );
            }
            
        }

        private void Awake()
        {
            //Create pooled objects based on content
            for ( int i = 0; i < PoolablePrefabs.Count; ++i )
            {
                // Prefabs without an IPoolable still get pooled here, using the default initial
                // size of 1.
                CreateAndPoolObjects( GetInitalPoolSizeFromPrefab( PoolablePrefabs[i] ), PoolablePrefabs[i] );
            }
        }

        private bool isApplicationQuitting = false;
        /// <summary>
        /// Set so that Repool becomes a no-op during shutdown, when pooled objects and this manager
        /// may already be torn down.
        /// </summary>
        private void OnApplicationQuit()
        {
            isApplicationQuitting = true;
        }

        public void AddPoolablePrefab ( GameObject _prefab )
        {
            // A prefab that is already a key, including one added by an earlier Get on an empty
            // pool, is skipped and gets no new initial fill.
            if ( !m_objectPool.ContainsKey( _prefab ) )
            {
                
                IPoolable poolable = _prefab.GetComponent<IPoolable>();
                if ( poolable == null )
                {
                    Debug.LogWarning( string.Format("Calling TALDEVANPoolableManager::AddPoolablePrefab with prefab<{0}> that isn't implementing IPoolable.", _prefab.name) );
                    return;
                }
                //Create pooled objects
                CreateAndPoolObjects( poolable.GetInitialPoolSize(), _prefab );
                
            }
        }

        /// <summary>
        /// Calling this creates an empty pool list for an unknown prefab as a side effect.
        /// </summary>
        private bool IsPooledObjectAvailable ( GameObject prefab )
        {
            return GetObjectPoolList( prefab ).Count > 0;
        }

        public bool IsPrefabPooled ( GameObject prefab )
        {
            return m_objectPool.ContainsKey(prefab);
        }

        /// <summary>
        /// Uses the prefab's own transform for the pose and parents the instance under this
        /// manager.
        /// </summary>
        public GameObject Get ( GameObject prefab )
        {
            return Get( prefab, prefab.transform.position, prefab.transform.rotation, transform);
        }

        public GameObject Get ( GameObject prefab, Transform parent )
        {
            return Get( prefab, prefab.transform.position, prefab.transform.rotation, parent);
        }

        public GameObject Get ( GameObject prefab, Vector3 position, Quaternion rotation, Transform parent )
        {

            // Instances created here are not tracked. Repooling one later fails the live lookup
            // and the instance gets destroyed.
            if(prefab.GetComponent<IPoolable>() == null)
            {
                Debug.LogWarning("Calling get on TALDEVANPoolableManager with prefab that isn't implementing IPoolable.");
                //If we don't have a poolable, create one outside of pool
                return Instantiate(prefab, position, rotation);
            }

            //If we don't have enough, add some if we're flexible
            int expandCount = GetPoolExpandNeeded( prefab );
            // Expansion happens only when the pool is empty. With NONE it stays empty and the
            // method falls through to return null.
            if ( expandCount > 0 ) //If expand needed
            {
                CreateAndPoolObjects( expandCount, prefab, position, rotation );
            }

            //Check we can return something, if not, just return null
            if ( !IsPooledObjectAvailable( prefab ) )
            {
                // Callers must handle null when the pool is exhausted and its expand type is NONE.
                return null;
            }

            PoolableHolder poolableHolder = PopFromPool( prefab );

            GameObject popped = poolableHolder.PoolableObject;

            //Set it settings
            popped.SetActive( true );
            // Position and rotation are set before reparenting, and the transform.parent setter
            // keeps world pose. The values therefore end up as world coordinates under the new
            // parent.
            popped.transform.position = position;
            popped.transform.rotation = rotation;
            popped.transform.parent = parent;

            // HasStarted is true only for holders returned through Repool (fromLive). So
            // OnPoolStart runs on every reuse and never on an instance's first Get.
            if ( poolableHolder.HasStarted ) {
                OnPoolStart(popped);
            }

            OnPoolGet( popped );

            return popped;
        }


        private PoolableHolder PopFromPool ( GameObject prefab )
        {
            
            //Take a pooled version out
            List<PoolableHolder> poolableObjectList = GetObjectPoolList( prefab );
            // Takes from the front of the list, while Pool appends at the back. Free instances are
            // therefore reused in FIFO order.
            PoolableHolder poolableHolder = poolableObjectList[0];
            GameObject popped = poolableHolder.PoolableObject;
            poolableObjectList.RemoveAt(0);

            // Check for poolable having been destroyed, either by crash or closure
            // If destroyed, recreate and add back to list
            if (popped == null)
            {
                Debug.LogError( "Popping ["+prefab.name+"] from pool, item was destroyed and missing.  Recreating to recover." );
                // A recreated instance gets no OnPoolCreate call, so its IPoolable state stays at
                // whatever the prefab holds.
                popped = Instantiate(prefab);
                poolableHolder.PoolableObject = popped;
            }

            // Dictionary.Add throws if this instance is already live. That happens if the same
            // object ends up in the list twice without a Repool in between.
            m_liveObjects.Add( popped, prefab );
            int gets;
            m_getCounts.TryGetValue( popped, out gets );
            m_getCounts[popped] = gets + 1;
            
            //Remove if in inactive, as we've taken it out of the pool
            m_inactiveObjects.Remove( popped );
            
            //Return it
            return poolableHolder;
        }

        /// <summary>
        /// A struct, so changes to a copy taken from the list do not write back. PopFromPool
        /// returns its own copy to the caller.
        /// </summary>
        public struct PoolableHolder
        {
            public GameObject PoolableObject;
            public bool HasStarted;

            public PoolableHolder ( GameObject poolableObject, bool hasStarted )
            {
                PoolableObject = poolableObject;
                HasStarted = hasStarted;
            }
        }

        /// <summary>
        /// fromLive marks an instance returning from use. It decides whether OnPoolCreate runs and
        /// whether the next Get calls OnPoolStart.
        /// </summary>
        public void Pool ( GameObject poolObject, GameObject prefab, bool fromLive = false )
        {
            //Check if we have a valid prefab
            if ( poolObject.GetComponent<IPoolable>() == null )
            {
                Debug.LogWarning("Calling TALDEVANPoolableManager::Pool with GameObject that isn't implementing IPoolable.");
                //If we don't have a poolable, destroy this, as the manager is the only thing that may instantiate
                Destroy( poolObject );
                return;
            }

            // A null prefab is what Repool passes when the object was never recorded as live, so
            // such objects are destroyed, not pooled.
            if ( prefab == null )
            {
                Debug.LogWarning("Calling TALDEVANPoolableManager::Pool with GameObject whose prefab was not in a pool.");
                //If we don't have a poolable, destroy this, as the manager is the only thing that may instantiate
                Destroy( poolObject );
                return;
            }

            //See if this object is already in pool, in that case it just collides with itself
            bool alreadyPooled = false;
            List<PoolableHolder> objectPoolList = GetObjectPoolList( prefab );
            foreach ( PoolableHolder poolableObject in objectPoolList )
            {
                // This is a linear scan over the prefab's free list, so the cost grows with pool
                // size. It makes a double Repool of the same instance harmless.
                if ( poolableObject.PoolableObject.GetInstanceID() == poolObject.GetInstanceID() )
                {
                    alreadyPooled = true;
                }
            }

            if ( alreadyPooled ) {
                return;
            }

            //Make it none active
            poolObject.SetActive( false );

            //Make it child of this, to ensure it doesn't get destroyed by scene changes
            poolObject.transform.parent = transform;
            
            //Add to pool
            GetObjectPoolList( prefab ).Add( new PoolableHolder( poolObject, fromLive ) );

            //Remove from live object list
            if ( m_liveObjects.ContainsKey( poolObject ) )
            {
                m_liveObjects.Remove( poolObject );
                // The inactive set stores null values and is used only for membership checks.
                m_inactiveObjects.Add( poolObject, null );
            }

            //If this object wasn't created outside of pool,
            //we call on pool create
            if ( !fromLive )
            {
                // Runs only on first creation. TALDEVANPoolable_Generic captures its baseline transform
                // here, after the object has been reparented under the manager.
                OnPoolCreate( poolObject );
            }

        }

        public void Repool( GameObject poolObject ) {
            Repool( poolObject, GetPrefabFromLiveObject( poolObject ) );
        }

        public void Repool ( GameObject poolObject, GameObject prefab )
        {
            // OnRepool is skipped as well, so no callbacks fire on objects during quit.
            if (isApplicationQuitting)
            {
                return;
            }
            
            // OnRepool runs while the object is still active and parented where the caller left
            // it. Pool deactivates and reparents it only afterwards.
            OnRepool( poolObject ); //Call the method that handles returning a pooled object
            Pool( poolObject, prefab, true );
        }

        public void Repool ( GameObject poolObject, float delay )
        {
            Repool( poolObject, GetPrefabFromLiveObject( poolObject), delay );
        }

        public void Repool ( GameObject poolObject, GameObject prefab, float delay )
        {
            // Zero or a negative delay repools immediately, in the same frame.
            if ( delay <= 0 )
            {
                Repool( poolObject, prefab );
            }
            else
            {
                // The coroutine runs on this manager, so disabling or destroying the manager
                // cancels pending delayed repools.
                StartCoroutine( RepoolDelayed(poolObject, prefab, delay) );
            }
        }


        public void RepoolAllLiveObjectsOfType( GameObject prefab )
        {
            //Store a list of all who have that type
            List<GameObject> liveObjectList = new List<GameObject>();
            // The matches are collected first because Repool removes entries from m_liveObjects,
            // and modifying the dictionary while enumerating it would throw.
            foreach ( KeyValuePair<GameObject, GameObject> pair in m_liveObjects )
            {
                if ( pair.Value == prefab )
                {
                    liveObjectList.Add( pair.Key );
                }
            }

            //Then repool these
            foreach ( GameObject liveObject in liveObjectList )
            {
                Repool( liveObject, prefab );
            }
        } 


        private void OnPoolCreate ( GameObject poolObject )
        {
            foreach (IPoolable poolable in poolObject.GetInterfaces<IPoolable>())
            {
                poolable.OnPoolCreate();
            }
        }

        private void OnPoolStart ( GameObject poolObject )
        {
            foreach (IPoolable poolable in poolObject.GetInterfaces<IPoolable>())
            {
                poolable.OnPoolStart();
            }
        }

        private void OnPoolGet ( GameObject poolObject )
        {
            foreach (IPoolable poolable in poolObject.GetInterfaces<IPoolable>())
            {
                poolable.OnPoolGet();
            }
        }

        private void OnRepool ( GameObject poolObject )
        {
            foreach (IPoolable poolable in poolObject.GetInterfaces<IPoolable>())
            {
                poolable.OnRepool();
            }
        }

        private IEnumerator RepoolDelayed ( GameObject poolObject, GameObject prefab, float delay )
        {
            // The prefab is resolved when the delay starts, so an object repooled by other means
            // during the wait is caught by the already-pooled check. One handed out again in the
            // meantime belongs to its new user and is left alone.
            int gets, getsNow;
            m_getCounts.TryGetValue( poolObject, out gets );
            yield return new WaitForSeconds( delay );
            m_getCounts.TryGetValue( poolObject, out getsNow );
            if ( getsNow == gets )
            {
                Repool( poolObject, prefab );
            }
        }


        private int GetPoolExpandNeeded ( GameObject prefab )
        {

            int expandCount = 0;

            //If we don't have enough, add some if we're flexible
            if ( !IsPooledObjectAvailable( prefab ) )
            {

                switch( GetPoolExpandTypeFromPrefab(prefab) )
                {
                    case PoolExpandType.INCREMENT:
                    {
                        expandCount = 1; //By one
                        break;
                    }

                    case PoolExpandType.DOUBLE:
                    {
                        // The pool grows by the initial pool size, which equals doubling only the
                        // first time. For example, with an initial size of 8, each time the pool
                        // runs empty it gains 8 more: 8, 16, 24.
                        expandCount = GetInitalPoolSizeFromPrefab(prefab); //By initial pool size
                        break;
                    }

                    case PoolExpandType.NONE:
                    {
                        //Do nothing here
                        break;
                    }

                    default:
                    {
                        Debug.LogWarning( "Unknown expand type" );
                        break;
                    }
                }

            }

            return expandCount;
        }

        private void CreateAndPoolObjects ( int count, GameObject prefab)
        {
            CreateAndPoolObjects( count, prefab, prefab.transform.position, prefab.transform.rotation );
        }

        private void CreateAndPoolObjects ( int count, GameObject prefab, Vector3 position, Quaternion rotation )
        {
            

            //Add X amount of poolables
            for ( int i = 0; i < count; ++i )
            {
                // A freshly created instance stays active until Pool deactivates it, so its Awake
                // and OnEnable run once at creation.
                Pool( Instantiate( prefab, position, rotation ), prefab, false );
            }
        }

        /// <summary>
        /// Creates an empty entry on lookup, which makes IsPrefabPooled true for any prefab that
        /// has ever been queried.
        /// </summary>
        private List<PoolableHolder> GetObjectPoolList ( GameObject prefabKey )
        {
            if ( !m_objectPool.ContainsKey( prefabKey ) )
            {
                m_objectPool.Add( prefabKey, new List<PoolableHolder>() );
            }

            return m_objectPool[prefabKey];
        }

        private GameObject GetPrefabFromLiveObject ( GameObject liveObject )
        {
            if (!m_liveObjects.ContainsKey( liveObject ) ) {
                Debug.LogWarning( "Attempting to lookup prefab of live object ("+liveObject.name+"), but liveObject wasn't in pool's live object dictionary." );
                return null;
            }

            return m_liveObjects[liveObject];
        }

        /// <summary>
        /// Only the first IPoolable found on the prefab is used. The default is INCREMENT when
        /// there is none.
        /// </summary>
        private PoolExpandType GetPoolExpandTypeFromPrefab ( GameObject prefab )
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
        /// The default is 1 when the prefab has no IPoolable.
        /// </summary>
        private int GetInitalPoolSizeFromPrefab ( GameObject prefab )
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
