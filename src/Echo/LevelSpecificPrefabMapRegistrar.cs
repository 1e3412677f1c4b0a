/*
 * Sets up a level: it picks the prefab map, spawns and configures the player car, starts the level
 * subsystems, then reacts to game-mode, restart, revive and start signals. Awake installs the
 * first game mode's prefab map before anything spawns. Start builds the player and starts the lane
 * builder, fodder and AI spawners, camera and performance manager in that order, then subscribes;
 * OnDestroy removes the same subscriptions. Switching to a mode with a different prefab map
 * rebuilds through PrepForGameRestart, which repeats Start's setup without subscribing again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class LevelSpecificPrefabMapRegistrar : MonoBehaviour
    {
        /// <summary>
        /// Pairs a mode ID with a root object whose PrefabMap supplies that mode's prefabs; only
        /// the chosen mode's root is left enabled.
        /// </summary>
        [Serializable]
        private class GameMode
        {
            public string ID
            {
                get { return m_id; }
                set { m_id = value; }
            }

            public GameObject Root
            {
                get { return m_root; }
                set { m_root = value; }
            }

            [SerializeField]
            private string m_id;

            [SerializeField]
            private GameObject m_root;
        }

        private void Awake()
        {
            // Requires at least one configured mode; the first mode's map is the default until
            // SetGameMode changes it.
            EchoServiceLocator.singleton.PrefabMap = m_gameModes[0].Root.GetComponent< PrefabMap >();
        }

        /// <summary>
        /// Runs as a coroutine but yields nothing, so it completes in its first step.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            createPlayer();
            // The player is created before the rear cleanup trigger and the subsystem start-ups,
            // so PlayerCar already refers to the new car when they start.
            m_playerRearCleanupTrigger = EchoServiceLocator.singleton.PrefabFactory.GetSpecific( "Startup", "Player Rear Cleanup Trigger", default( Vector3 ) );
            EchoServiceLocator.singleton.LaneBuilder.StartUp();
            EchoServiceLocator.singleton.FodderSpawner.StartUp();
            EchoServiceLocator.singleton.AiSpawner.StartUp();
            EchoServiceLocator.singleton.CameraMgr.StartUp();
            EchoServiceLocator.singleton.PerformanceManager.StartUp();
            
            EchoSignalManager.Instance.SubscribeToSignal( "Revive", OnRevive );
            EchoSignalManager.Instance.SubscribeToSignal<string>( "SetGameMode", SetGameMode );
            EchoSignalManager.Instance.SubscribeToSignal( "PrepForGameRestart", PrepForGameRestart );

            EchoSignalManager.Instance.SubscribeToSignal( "StartGame", StartGame );
            EchoSignalManager.Instance.SubscribeToSignal( "StopGame", StopGame );

            yield break;
        }

        public void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal( "Revive", OnRevive );
            EchoSignalManager.Instance.UnsubscribeToSignal<string>( "SetGameMode", SetGameMode );
            EchoSignalManager.Instance.UnsubscribeToSignal( "PrepForGameRestart", PrepForGameRestart );

            EchoSignalManager.Instance.UnsubscribeToSignal( "StartGame", StartGame );
            EchoSignalManager.Instance.UnsubscribeToSignal( "StopGame", StopGame );
        }

        public void SetGameMode( string gameModeId )
        {
            // Unknown IDs are ignored: nothing is deactivated and no GameModeChanged is sent.
            var mode = m_gameModes.Find( x => ( x.ID == gameModeId ) );
            if ( null != mode )
            {
                // Deactivates every root, including the chosen one, before enabling only the
                // chosen one.
                for ( int i = 0; i < m_gameModes.Count; ++i )
                {
                    m_gameModes[i].Root.SetActive( false );
                }

                mode.Root.SetActive( true );
                EchoServiceLocator.singleton.GameInfo.GameMode = mode.ID;

                PrefabMap prefabMap = mode.Root.GetComponent< PrefabMap >();
                // Casting to object compares references and avoids Unity's overloaded equality. A
                // rebuild happens only when the map actually changes, so reselecting the current
                // mode just emits GameModeChanged again.
                if ( (object)EchoServiceLocator.singleton.PrefabMap != (object)prefabMap )
                {
                    EchoServiceLocator.singleton.PrefabMap = prefabMap;
                    PrepForGameRestart();
                }

                EchoSignalManager.Instance.EmitSignal<string>( "GameModeChanged", mode.ID );
            }
        }

        public void StartGame()
        {
            // Gives the starting weapon, passing its ID twice, with the starting amount.
            EchoSignalManager.Instance.EmitSignal<string,string,int>( "kChangeWeapAmmoType", m_startingWeaponId, m_startingWeaponId, m_startingWeaponAmount );
        }

        public void StopGame()
        {}
        public void PrepForGameRestart()
        {
            // Removes the current player and cleanup trigger at once before creating replacements,
            // so it needs a player and trigger from Start or an earlier restart.
            EchoServiceLocator.singleton.PlayerCar.gameObject.Exterminate(0f);
            m_playerRearCleanupTrigger.Exterminate(0f);

            createPlayer();
            m_playerRearCleanupTrigger = EchoServiceLocator.singleton.PrefabFactory.GetSpecific( "Startup", "Player Rear Cleanup Trigger", default( Vector3 ) );
            EchoServiceLocator.singleton.LaneBuilder.StartUp();
            EchoServiceLocator.singleton.FodderSpawner.StartUp();
            EchoServiceLocator.singleton.AiSpawner.StartUp();
            EchoServiceLocator.singleton.CameraMgr.StartUp();
            EchoServiceLocator.singleton.PerformanceManager.StartUp();
        }
        
        public void OnRevive()
        {
            // Reactivates and refills the existing car instead of creating a new one. It places
            // the car at x 0, y 0 and the stored player Z, and gives the camera back to it after
            // HealthComp moved the camera to the death effect.
            EchoServiceLocator.singleton.PlayerCar.gameObject.SetActive( true );
            HealthComp hc = EchoServiceLocator.singleton.PlayerCar.gameObject.GetComponent<HealthComp>();
            hc.ResetHealth();

            Vector3 pos = new Vector3( 0.0f, 0.0f, EchoServiceLocator.singleton.GameInfo.PlayerZ );
            EchoServiceLocator.singleton.PlayerCar.gameObject.transform.position = pos;
            EchoServiceLocator.singleton.CameraMgr.SetTarget( EchoServiceLocator.singleton.PlayerCar.gameObject );
        }

        private void createPlayer()
        {
            string playerCar = string.Empty;
            // The car name comes from GameInfo and defaults to Spectre; if the factory has no car
            // by that name, Spectre is spawned with no skin or colour applied.
            if ( !EchoServiceLocator.singleton.GameInfo.GetInfoItem( "PlayerCar", out playerCar ) )
            {
                playerCar = "Spectre";
            }

            GameObject playerGameObject = EchoServiceLocator.singleton.PrefabFactory.GetSpecific( "Player Cars", playerCar, default( Vector3 ) );
            if ( playerGameObject == null )
            {
                playerGameObject = EchoServiceLocator.singleton.PrefabFactory.GetSpecific( "Player Cars", "Spectre", default( Vector3 ) );
            }
            else
            {
                // The last skin is stored per car under the key car name plus _lastskin; null or
                // empty falls back to Default.
                string playerSkin = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "LastCarSkins", playerCar + "_lastskin" );
                if ( playerSkin == null || playerSkin == string.Empty )
                {
                    playerSkin = "Default";
                }

                var psc = playerGameObject.GetComponent<PlayerSkinController>();
                if ( psc != null )
                {
                    psc.SetSkin( playerSkin );
                }

                // A car without a skin controller has no skin manifest.
                SkinManifest manifest = psc != null ? psc.GetSkinManifest( playerSkin ) : null;
                if ( manifest != null)
                {
                    // The colour key joins the car name, _skm_ and the skin's code name.
                    // GetColorFromSkinColorKey appends R, G and B to it, and the colour is applied
                    // only if at least one channel was found.
                    string color = playerCar + "_skm_" + manifest.CodeName;
                    Color skinColor;
                    if ( GetColorFromSkinColorKey( color, out skinColor ) )
                    {
                        psc.SetSkinColor( skinColor );
                    }
                }
            }

            var carRef = playerGameObject.GetComponent<CarScript>();
            EchoServiceLocator.singleton.PlayerCar = carRef;

            var rb = playerGameObject.GetComponent<Rigidbody>();
            // Physics and AI navigation are switched on for the spawned car.
            rb.isKinematic = false;

            var navBrain = playerGameObject.GetComponent<AiNavBrain>();
            if ( navBrain )
            {
                navBrain.enabled = true;
            }
            
            var playerDyn = playerGameObject.GetComponent<PlayerDyn>();
            // PlayerDyn is turned off and the nav brain turned on, so the car drives under AI
            // control at a speed of 75; PlayerDyn's swipes still reach the nav brain as lane changes.
            playerDyn.enabled = false;
            
            carRef.Speed = 75.0f;
        }

        /// <summary>
        /// Reads each channel from the CarColors inventory. A null channel returns false at once,
        /// even if an earlier channel was read. An empty channel stays at 1, and any parsed channel
        /// makes the result true. E.g. R 0.5, G empty, B 0 gives (0.5, 1, 0) and true. A
        /// non-numeric value makes float.Parse throw.
        /// </summary>
        public bool GetColorFromSkinColorKey( string _key, out Color _color )
        {
            _color = Color.white;
            bool foundColor = false;

            string tempStr = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "CarColors", _key + "R" );
            if(tempStr == null)
            {
                return false;
            }

            if ( tempStr != string.Empty )
            {
                _color.r = float.Parse( tempStr );
                foundColor = true;
            }

            tempStr = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "CarColors", _key + "G" );
            if ( tempStr == null )
            {
                return false;
            }

            if ( tempStr != string.Empty )
            {
                _color.g = float.Parse( tempStr );
                foundColor = true;
            }
            
            tempStr = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "CarColors", _key + "B" );
            if ( tempStr == null )
            {
                return false;
            }

            if ( tempStr != string.Empty )
            {
                _color.b = float.Parse( tempStr );
                foundColor = true;
            }

            return foundColor;
        }
        
        /// <summary>
        /// The first entry is used in Awake; IDs are matched against these in SetGameMode.
        /// </summary>
        [SerializeField]
        private List< GameMode > m_gameModes;

        /// <summary>
        /// Created in Start and on each restart, and removed before each restart builds a new one.
        /// </summary>
        GameObject m_playerRearCleanupTrigger;

        [SerializeField]
        private string m_startingWeaponId = "homingWeapon";

        [SerializeField]
        private int m_startingWeaponAmount = 30;
    }
} // namespace Echo
