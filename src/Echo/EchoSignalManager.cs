/*
 * Defines the game's named event channels and registers each one, with its payload types, on one
 * shared signal manager. Each public string constant is a key, and the protected constructor
 * passes every key to AddSignal together with an SKSignals.SKSignal whose type arguments fix what
 * a raise of that signal carries. The Instance property creates the single object on first access,
 * so the registrations are in place before any caller can subscribe through it. Components
 * subscribe and unsubscribe with the same key and the same type arguments, as EnemyKillController
 * does for kPlayerDestroyedObj.
 */
namespace Echo
{
	using UnityEngine;

	public class EchoSignalManager : SKSignals.SKSignalManager
	{
		//preset signals here
		public const string kOrientationChanged 				= "OrientationChanged";
		/// <summary>
		/// The string value is the key handed to AddSignal and used by subscribers, so a listener
		/// must pass the constant or its exact value, not something built from the constant's name.
		/// </summary>
		public const string kStartGame 						= "StartGame";
		public const string kStopGame 						= "StopGame";

		public const string kSetGameMode					= "SetGameMode";
		public const string kGameModeChanged				= "GameModeChanged";

		/// <summary>
		/// Constants are grouped by feature; each one is registered in the constructor below with
		/// the payload types its listeners must match.
		/// </summary>
		public const string kPrepForGameRestart 			= "PrepForGameRestart";

		public const string kPlayerDeath 					= "PlayerDeath";

		public const string kChangeState 					= "ChangeState";
		public const string kEnterState 					= "EnterState";
		public const string kExitState 						= "ExitState";
		public const string kSetLevel 						= "SetLevel";
		public const string kSetStateTrigger 				= "SetStateTrigger";
		public const string kSetSceneRoot					= "SetSceneRoot";

		public const string kSaveGame 						= "SaveGame";

		public const string kLoadLevel 						= "LoadLevel";
		public const string kUnloadLevel 					= "UnloadLevel";

		public const string kPlayerDestroyedObj              = "PlayerDestroyedObj";

		public const string kBulletTimeInComplete            = "BulletTimeInComplete";
		public const string kBulletTimeOutComplete           = "BulletTimeOutComplete";
		public const string kRevive                          = "Revive";

		/// <summary>
		/// Values follow no single pattern: some keep the k prefix inside the string, as here, and
		/// others such as kStartGame drop it.
		/// </summary>
		public const string kDebugMenuShow 					= "kDebugMenuShow";
		public const string kDebugMenuClose					= "kDebugMenuClose";

		public const string kShowFTUEDialog					= "ShowFTUEDialog";

		public const string kAddWeapAmmo					= "kAddWeapAmmo";
		public const string kChangeWeapAmmoType				= "kChangeWeapAmmoType";
		public const string kWeapAmmoUpdated				= "kWeapAmmoUpdated";
        public const string kWeapAmmoPercentUpdated			= "WeapAmmoPercentUpdated";
		public const string kWeapLevelUpgrade				= "WeapLevelUpgrade";
		public const string kPlayerMovedForward				= "kPlayerMovedForward";

		/// <summary>
		/// Here the value differs from the name: this constant registers under "SpecialFillChange",
		/// and kPurchasedLootBox and kPurchasedVehicleUnlock below likewise use values that are not
		/// their names.
		/// </summary>
		public const string kSpecialRechargeChange			= "SpecialFillChange";
		public const string kSpecialFired 					= "SpecialFired";
		public const string kActivateTAT 					= "kActivateTAT";
		public const string kDeactivateTAT					= "kDeactivateTAT";

		public const string kProjectileHit 					= "ProjectileHit";
		public const string kProjectileNearMiss				= "ProjectileNearMiss";

		public const string kStaticNearMiss 				= "StaticNearMiss";

		public const string kPlayerCollectedCoin			= "kPlayerCollectedCoin";

        public const string kShootAi 						= "kShootAi";

		public const string kDropConeComplete 				= "kDropConeComplete";

		public const string kPlayerHealthChange				= "PlayerHealthChange";
		public const string kBossHealthChange				= "BossHealthChange";

		public const string kShakeCamera					= "kShakeCamera";

		public const string kScreenWipe						= "kScreenWipe";
		public const string kScreenWipeImmediate			= "kScreenWipeImmediate";

		public const string kEnableBossHealthBar			= "kEnableBossHealthBar";
		public const string kDisplayBossBeginTitle			= "kDisplayBossBeginTitle";
		public const string kBossTitleComplete				= "kBossTitleComplete";
		public const string kDisplayBossDefeatedTitle		= "kDisplayBossDefeatedTitle";

		public const string kSwitchToCarCamera				= "kSwitchToCarCamera";

		public const string kSmartAiDied					= "kSmartAiDied";

		public const string kPlayerDeathStart				= "kPlayerDeathStart";

		public const string kLowerHazards					= "kLowerHazards";

		public const string kMissionComplete				= "MissionComplete";
		public const string kMissionRefresh					= "MissionRefresh";

		public const string kHealthPickupCollected			= "HealthPickupCollected";
		public const string kAmmoPickupCollected			= "AmmoPickupCollected";

		public const string kObjectRearCleanedUp			= "ObjectRearCleanedUp";

		public const string kPlayClip						= "PlayClip";

		public const string kResetScore						= "kResetScore";
		public const string kScoreChanged 					= "kScoreChanged";
		public const string kDestructionScoreChanged 		= "kDestructionScoreChanged";
		public const string kUpdateScoreNow					= "kUpdateScoreNow";
		public const string kExpChanged 					= "kExpChanged";

		public const string kElapsedTimeHeartBeat			= "kElapsedTimeHeartBeat";
		public const string kDistanceHeartBeat				= "kDistanceHeartBeat";
		public const string kDisplayYouLoseTitle			= "kDisplayYouLoseTitle";

		public const string kSessionStatsEarnedData			= "kSessionStatsEarnedData";

		public const string kMusicSettingChange				= "MusicSettingChange";
		public const string kSFXSettingChange				= "SFXSettingChange";
		public const string kSensitivitySettingChange		= "SensitivitySettingChange";

		public const string kChangeCarSkinInGarage			= "kChangeCarSkinInGarage";
		public const string kPurchasedEnergyRefill = "PurchasedEnergyRefill";
		public const string kPurchasedCoinDoubler = "PurchasedCoinDoubler";
		public const string kPurchasedCoins = "PurchasedCoins";
		public const string kPurchasedLootBox = "PurchasedLootBoxSuccess";
		public const string kPurchasedVehicleUnlock = "PurchaseVehicleUnlock";

		public const string kDailyGiftReady = "DailyGiftReady";

		//create a singleton
		protected static EchoSignalManager s_instance = null;
		/// <summary>
		/// Lazy singleton: the first read runs the constructor, which registers all the signals,
		/// and later reads return that same object, so callers going through Instance get a manager
		/// whose keys are already registered.
		/// </summary>
		public static EchoSignalManager Instance
		{
			get{
				if( s_instance == null ){
					s_instance = new EchoSignalManager();
				}
				return s_instance;
			}
		}

		//protected ctor
		protected EchoSignalManager()
		{
			// Logs only in the editor and in development builds, where Debug.isDebugBuild is true.
			if(Debug.isDebugBuild){
				Debug.Log( "EchoSignalManager Construction" );
			}

			//this is where things get pretty cool.
			//when constructing, add new signals here inside the class rather than some setup or main class
			//we can have multiple signals per Signal Manager. This is the default one.
			AddSignal<EchoServiceLocator.OrientationEnum>(kOrientationChanged, new SKSignals.SKSignal<EchoServiceLocator.OrientationEnum>());

			// Signals created without type arguments carry no payload; the typed ones below carry
			// the listed types in the listed order, and a subscriber must use the same type
			// arguments.
			AddSignal(kStartGame, new SKSignals.SKSignal());
			AddSignal(kStopGame, new SKSignals.SKSignal());

			// Game mode requests and mode-change notices each carry one string.
			AddSignal<string>(kSetGameMode, new SKSignals.SKSignal<string>());
			AddSignal<string>(kGameModeChanged, new SKSignals.SKSignal<string>());

			AddSignal(kPrepForGameRestart, new SKSignals.SKSignal());

			AddSignal<string>(kPlayerDeath, new SKSignals.SKSignal<string>()); 

			// State, level, state-trigger and scene-root signals each carry a single string.
			AddSignal<string>(kChangeState, new SKSignals.SKSignal<string>());
			AddSignal<string>(kEnterState, new SKSignals.SKSignal<string>()); 
			AddSignal<string>(kExitState, new SKSignals.SKSignal<string>());
			AddSignal<string>(kSetLevel, new SKSignals.SKSignal<string>());
			AddSignal<string>(kSetStateTrigger, new SKSignals.SKSignal<string>());
			AddSignal<string>(kSetSceneRoot, new SKSignals.SKSignal<string>());

			AddSignal(kSaveGame, new SKSignals.SKSignal());

			// Level load and unload each carry one string.
			AddSignal<string>(kLoadLevel, new SKSignals.SKSignal<string>());
			AddSignal<string>(kUnloadLevel, new SKSignals.SKSignal<string>());

			// Payload order is GameObject, int, bool, string; EnemyKillController's handler
			// receives them as destroyedObj, points, fromRam and hitType and inspects only the
			// GameObject.
			AddSignal<GameObject, int, bool, string>(kPlayerDestroyedObj, new SKSignals.SKSignal<GameObject, int, bool, string>());

			AddSignal(kBulletTimeInComplete, new SKSignals.SKSignal());
			AddSignal(kBulletTimeOutComplete, new SKSignals.SKSignal());
			AddSignal(kRevive, new SKSignals.SKSignal());

			AddSignal(kDebugMenuShow, new SKSignals.SKSignal());
			AddSignal(kDebugMenuClose, new SKSignals.SKSignal());
			AddSignal(kShowFTUEDialog, new SKSignals.SKSignal());

			AddSignal<int>(kAddWeapAmmo, new SKSignals.SKSignal<int>());
			// Ammo type change carries two strings and an int, ammo updates carry a string with an
			// int, and percent updates carry a string with a float.
			AddSignal<string, string, int>(kChangeWeapAmmoType, new SKSignals.SKSignal<string, string, int>());
			AddSignal<string, int>(kWeapAmmoUpdated, new SKSignals.SKSignal<string, int>());
            AddSignal<string, float>(kWeapAmmoPercentUpdated, new SKSignals.SKSignal<string, float>());
			AddSignal<string>(kWeapLevelUpgrade, new SKSignals.SKSignal<string>());
			// Forward movement carries a float and coin collection an int.
			AddSignal<float>(kPlayerMovedForward, new SKSignals.SKSignal<float>());
			AddSignal<int>(kPlayerCollectedCoin, new SKSignals.SKSignal<int>());


			AddSignal<float>(kSpecialRechargeChange, new SKSignals.SKSignal<float>());
			AddSignal(kSpecialFired, new SKSignals.SKSignal());
			AddSignal(kActivateTAT, new SKSignals.SKSignal());
			AddSignal(kDeactivateTAT, new SKSignals.SKSignal());

			// A hit carries the projectile and two CarScript values, while a near miss carries
			// only the projectile; kStaticNearMiss below has no payload.
			AddSignal<Projectile, CarScript, CarScript>(kProjectileHit, new SKSignals.SKSignal<Projectile, CarScript, CarScript>());
			AddSignal<Projectile>(kProjectileNearMiss, new SKSignals.SKSignal<Projectile>());

			AddSignal(kStaticNearMiss, new SKSignals.SKSignal());
            AddSignal(kShootAi, new SKSignals.SKSignal());

			// This signal, kSmartAiDied and kObjectRearCleanedUp each carry one GameObject.
			AddSignal<GameObject>(kDropConeComplete, new SKSignals.SKSignal<GameObject>());

			// Health changes for the player and the boss carry one float each.
			AddSignal<float>(kPlayerHealthChange, new SKSignals.SKSignal<float>());
			AddSignal<float>(kBossHealthChange, new SKSignals.SKSignal<float>());

			AddSignal<string>(kShakeCamera, new SKSignals.SKSignal<string>());

			// Only the boss health bar toggle takes a bool; the title displays, including the
			// you-lose title, take nothing.
			AddSignal<bool>(kEnableBossHealthBar, new SKSignals.SKSignal<bool>());
			AddSignal(kDisplayBossBeginTitle, new SKSignals.SKSignal());
			AddSignal(kBossTitleComplete, new SKSignals.SKSignal());
			AddSignal(kDisplayBossDefeatedTitle, new SKSignals.SKSignal());
			AddSignal(kDisplayYouLoseTitle, new SKSignals.SKSignal());

			AddSignal<string>(kSwitchToCarCamera, new SKSignals.SKSignal<string>());

			AddSignal<GameObject>(kSmartAiDied, new SKSignals.SKSignal<GameObject>());

			AddSignal(kLowerHazards, new SKSignals.SKSignal());

			AddSignal(kPlayerDeathStart, new SKSignals.SKSignal());

			// Mission completion carries a MissionManifest; refresh has no payload.
			AddSignal<MissionManifest>(kMissionComplete, new SKSignals.SKSignal<MissionManifest>());
			AddSignal(kMissionRefresh, new SKSignals.SKSignal());

			// Pickup signals carry a HealthPickupComp or an AmmoPickupComp respectively.
			AddSignal<HealthPickupComp>(kHealthPickupCollected, new SKSignals.SKSignal<HealthPickupComp>());
			AddSignal<AmmoPickupComp>(kAmmoPickupCollected, new SKSignals.SKSignal<AmmoPickupComp>());

			AddSignal<GameObject>(kObjectRearCleanedUp, new SKSignals.SKSignal<GameObject>());

			AddSignal<string>(kPlayClip, new SKSignals.SKSignal<string>());

			// Score signals carry one int, except destruction score, which carries an int followed
			// by a GameObject.
			AddSignal<int>(kResetScore, new SKSignals.SKSignal<int>());
			AddSignal<int>(kScoreChanged, new SKSignals.SKSignal<int>());
			AddSignal<int, GameObject>(kDestructionScoreChanged, new SKSignals.SKSignal<int, GameObject>());
			AddSignal<int>(kUpdateScoreNow, new SKSignals.SKSignal<int>());
			AddSignal<int>(kExpChanged, new SKSignals.SKSignal<int>());

			// Heartbeats for elapsed time and distance carry one float each.
			AddSignal<float>(kElapsedTimeHeartBeat, new SKSignals.SKSignal<float>());
			AddSignal<float>(kDistanceHeartBeat, new SKSignals.SKSignal<float>());

			AddSignal(kScreenWipe, new SKSignals.SKSignal());
			AddSignal(kScreenWipeImmediate, new SKSignals.SKSignal());

			AddSignal<SessionStatsEarnedData>(kSessionStatsEarnedData, new SKSignals.SKSignal<SessionStatsEarnedData>());


			// Music, sound-effect and sensitivity setting changes each carry a float.
			AddSignal<float>(kMusicSettingChange, new SKSignals.SKSignal<float>());
			AddSignal<float>(kSFXSettingChange, new SKSignals.SKSignal<float>());
			AddSignal<float>(kSensitivitySettingChange, new SKSignals.SKSignal<float>());

			// Garage skin changes carry a SkinManifest.
			AddSignal<SkinManifest>(kChangeCarSkinInGarage, new SKSignals.SKSignal<SkinManifest>());

			// Each purchase signal carries a bool first; coins and loot box add an int, and
			// vehicle unlock adds a string.
			AddSignal<bool>(kPurchasedEnergyRefill, new SKSignals.SKSignal<bool>());
			AddSignal<bool>(kPurchasedCoinDoubler, new SKSignals.SKSignal<bool>());
			AddSignal<bool, int>(kPurchasedCoins, new SKSignals.SKSignal<bool, int>());
			AddSignal<bool, int>(kPurchasedLootBox, new SKSignals.SKSignal<bool, int>());
			AddSignal<bool, string>(kPurchasedVehicleUnlock, new SKSignals.SKSignal<bool, string>());

			AddSignal(kDailyGiftReady, new SKSignals.SKSignal());
		}
	}
}
