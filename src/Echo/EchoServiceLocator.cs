/*
 * Creates and holds the game's long-lived manager objects so other code can reach them through the
 * static singleton. Start keeps the first instance across scene loads and waits for the asset
 * bundle manifest when one is requested. It then clones each manager prefab as a child of this
 * object and stores the components behind the public properties. Last, it hooks up the level-load
 * and restart signals and emits the initialization trigger. Update tracks screen orientation each
 * frame and ticks bullet time, and the restart and stop signals rebuild the spawners, lane builder
 * and camera manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelvaLia.Util.API;
using VelvaLia.Util.Impl;
using VelvaLia.Authentication;

namespace Echo
{
public class EchoServiceLocator : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Assigned by the first instance to run Start and null until then; any later instance destroys
	/// itself, so this keeps pointing at the first.
	/// </summary>
	public static EchoServiceLocator singleton;
	#endregion
	
	/// <summary>
	/// Derived from screen width against height rather than device rotation; kLandscape is 0, so it
	/// is also the default value of an unset field.
	/// </summary>
	public enum OrientationEnum
	{
		kLandscape = 0,
		kPortrait
	};
	
	#region Private properties

	/// <summary>
	/// Inspector-assigned prefabs. Start clones each of them except m_stunShockwavePrefab, which is
	/// only handed out through StunShockwavePrefab. The spawner, lane builder and camera prefabs
	/// are cloned again on every restart.
	/// </summary>
	[SerializeField] private GameObject m_echoLocalizationManagerPrefab;
	[SerializeField] private GameObject m_stunShockwavePrefab;
	[SerializeField] private GameObject m_mainCameraPrefab;
	[SerializeField] private GameObject m_gameInfoPrefab;
	[SerializeField] private GameObject m_inputManagerKeyboardPrefab;
	[SerializeField] private GameObject m_inputManagerIPhonePrefab;
	[SerializeField] private GameObject m_debugMenuPrefab;
	[SerializeField] private GameObject m_adManagerPrefab;
	[SerializeField] private GameObject m_statsManagerPrefab;
	[SerializeField] private GameObject m_inventoryManagerPrefab;
	[SerializeField] private SoundManager m_soundManagerPrefab;
	[SerializeField] private GameObject m_authenticationManagerPrefab;
	[SerializeField] private EchoSocialManager m_socialManagerPrefab;
	[SerializeField] private GameObject m_performanceManagerPrefab;
	[SerializeField] private GameObject m_assetBundleManagerPrefab;
	[SerializeField] private TALDEVANPoolableManager m_PoolableManager;
	[SerializeField] private GameObject m_echoAnalyticsManagerPrefab;
	[SerializeField] private GameObject m_echoCrashReportManagerPrefab;
	[SerializeField] private FTUEManager m_ftueManagerPrefab;
	[SerializeField] private GameObject m_resourceManagerPrefab;
	[SerializeField] private EchoEconomyManager m_economyManagerPrefab;
	[SerializeField] private EchoNotificationManager m_notificationManagerPrefab;
	[SerializeField] private MissionManager m_missionManagerPrefab;
	[SerializeField] private GameObject m_laneBuilderPrefab;
	[SerializeField] private GameObject m_aiSpawnerPrefab;
	[SerializeField] private GameObject m_fodderSpawnerPrefab;
	[SerializeField] private GameObject m_cameraManagerPrefab;
	[SerializeField] private GameObject m_globalPrefabMapPrefab;
	private bool m_isFirstUpdate = true;
	private IPrefabFactory m_prefabFactory;
	private IPrefabFactory m_globalPrefabFactory;
	private EchoLocalizationManager m_locMgr;
	private ISettingsManager m_settingsManager;
	private CarScript m_playerCar;
	private IESPInput m_input;
	private GameInfo m_gameInfo;
	private IHud m_inGameHud;
	private CarCameraMgr m_cameraMgr;
	private EchoStateMachine m_stateMachine;
	private IPrefabMap m_prefabMap;
	private IPrefabMap m_globalPrefabMap;
	private RoadBuilder m_laneBuilder;
	private EndlessFodderSpawner m_fodderSpawner;
	private AiChaserSpawnerScript m_aiSpawner;
	private TaldevanAuthenticationManager m_taldevanAuthenticationMgr;
	private GameObject m_target = null;
	private SpecialMeter m_specialMeter = null;
	private AdManager m_adManager;
	private StatsManager m_statsManager;
	private InventoryManager m_inventoryManager;
	private EchoPerformanceManager m_performanceManager;
	private AssetBundles.AssetBundleManager m_assetBundleManager;
	private ResourceManager m_resourceManager;
	private bool m_isDayLevel;
	
	/// <summary>
	/// Set once in Start and updated by Update. Update compares against it so the orientation
	/// signal fires only on a change.
	/// </summary>
	private OrientationEnum m_currentOrientation;
	#endregion

	#region Public properties

	public GameObject StunShockwavePrefab
	{
		get { return m_stunShockwavePrefab; }
	}

	public IPrefabMap PrefabMap
	{
		get { return m_prefabMap; }
		// Each assignment builds a new EchoPrefabFactory on the given map and calls LoadStartup on
		// it, even if the same map is assigned again. The global factory made in Start gets no
		// LoadStartup call.
		set
		{
			m_prefabMap = value;
			if(m_prefabFactory != null)
			{
				m_prefabFactory = null;
			}
			m_prefabFactory = new EchoPrefabFactory(m_prefabMap);
			m_prefabFactory.LoadStartup();
		}
	}

	public bool IsDayLevel
	{
		get { return m_isDayLevel; }
		set { m_isDayLevel = value; }
	}

	public IPrefabMap GlobalPrefabMap
	{
		get { return m_globalPrefabMap; }
	}

	public EchoLocalizationManager LocMgr
	{
		get { return m_locMgr; }
	}
	
	public IPrefabFactory PrefabFactory
	{
		get { return m_prefabFactory; }
	}
	
	public IPrefabFactory GlobalPrefabFactory
	{
		get { return m_globalPrefabFactory; }
	}
	
	public ISettingsManager SettingsManager
	{
		get { return m_settingsManager; }
	}
	
	public GameInfo GameInfo
	{
		get { return m_gameInfo; }
	}
	
	public CarScript PlayerCar
	{
		get { return m_playerCar; }
		set { m_playerCar = value; }
	}
	
	public IHud InGameHud
	{
		get { return m_inGameHud; }
		set { m_inGameHud = value; }
	}
	
	public IESPInput InputManager
	{
		get { return m_input; }
	}
	
	public RoadBuilder LaneBuilder
	{
		get { return m_laneBuilder; }
		set { m_laneBuilder = value; }
	}
	
	public EndlessFodderSpawner FodderSpawner
	{
		get { return m_fodderSpawner; }
		set { m_fodderSpawner = value; }
	}
	
	public AiChaserSpawnerScript AiSpawner
	{
		get { return m_aiSpawner; }
		set { m_aiSpawner = value; }
	}
	
	public SoundManager SoundManager { get; private set; }

	public OrientationEnum Orientation
	{
		get { return m_currentOrientation; }
	}

	public CarCameraMgr CameraMgr
	{
		get { return m_cameraMgr; }
		set { m_cameraMgr = value; }
	}

	public TALDEVANPoolableManager PoolableManager { get; private set; }

	public GameObject Target
	{
		get { return m_target; }
		set { m_target = value; }
	}

	public AdManager AdManager { get { return m_adManager; } }

	public StatsManager StatsManager
	{
		get { return m_statsManager; }
	}

	public InventoryManager InventoryManager
	{
		get { return m_inventoryManager; }
	}
	
	public EchoSocialManager SocialManager { get; private set; }

	public SpecialMeter SpecialMeter
	{
		get { return m_specialMeter; }
		set { m_specialMeter = value; }
	}

	public EchoPerformanceManager PerformanceManager
	{
		get { return m_performanceManager; }
	}

	public ResourceManager ResourceManager
	{
		get { return m_resourceManager; }
	}

	public TaldevanAuthenticationManager AuthenticationManager
	{
		get { return m_taldevanAuthenticationMgr; }
	}

	public FTUEManager FTUEManager {
		get; private set;
	}

	public EchoEconomyManager EconomyManager
	{
		get; private set;
	}

	public EchoNotificationManager NotificationManager
	{
		get; private set;
	}

	public MissionManager MissionManager
	{
		get; private set;
	}
	#endregion

	#region Private Methods
    // Use this for initialization
    IEnumerator Start()
	{
		// Start runs as a coroutine so it can wait on the manifest load. DontDestroyOnLoad keeps
		// this object and its children alive when LoadLevel swaps scenes. If a scene holding
		// another copy loads, that copy is destroyed, and yield break stops it before it clones
		// any managers.
		if (singleton == null)
		{
			DontDestroyOnLoad(gameObject);
			singleton = this;
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
			yield break;
		}
		
		AssetBundles.AssetBundleManager.SetSourceAssetBundleDirectory("/");

		// Initialize can return null, and then no wait happens. While the coroutine is suspended,
		// Update keeps running even though none of the managers exist yet.
		AssetBundles.AssetBundleLoadManifestOperation request = AssetBundles.AssetBundleManager.Initialize();

		if (request != null)
		    yield return StartCoroutine(request);
		
		// The blend callbacks are turned into signals; TALDEVANBulletTime is ticked from Update.
		TALDEVANBulletTime.SetBlendCompleteCallbacks(BulletTimeBlendInCallback, BulletTimeBlendOutCallback);

		// From here on, every clone is parented to this transform, which lets it share the
		// DontDestroyOnLoad lifetime of the root.
		GameObject prefabObj;

		// Load the GameInfo prefab first
		prefabObj = GameObject.Instantiate(m_gameInfoPrefab);
		m_gameInfo = prefabObj.GetComponent<GameInfo>();
		prefabObj.transform.parent = transform;

		// Load Localization Manager
		prefabObj = GameObject.Instantiate(m_echoLocalizationManagerPrefab);
		m_locMgr = prefabObj.GetComponent<EchoLocalizationManager>();
		prefabObj.transform.parent = transform;

		// Load the input manager & controls prefabs
		if (Application.platform == RuntimePlatform.IPhonePlayer || //iOS
            Application.platform == RuntimePlatform.Android)//Android
		{
			// iPhone and Android players get the touch input prefab, and every other platform gets
			// the keyboard one. Both are stored behind the IESPInput interface.
			prefabObj = GameObject.Instantiate(m_inputManagerIPhonePrefab);
			m_input = prefabObj.GetComponent<InputManagerIPhone>();
			prefabObj.transform.parent = transform;
		}
		else
		{
			prefabObj = GameObject.Instantiate(m_inputManagerKeyboardPrefab);
			m_input = prefabObj.GetComponent<InputManagerKeyboard>();
			prefabObj.transform.parent = transform;
		}

		// Instantiate on a component reference returns the matching component on the new clone, so
		// no GetComponent call is needed.
		PoolableManager = Instantiate(m_PoolableManager);
		PoolableManager.transform.parent = transform;

		// Load the debug menu
		prefabObj = GameObject.Instantiate(m_debugMenuPrefab);

		// The debug menu clone is only parented and keeps no reference here.
		prefabObj.transform.parent = transform;

		prefabObj = GameObject.Instantiate(m_adManagerPrefab);
		
		m_adManager = prefabObj.GetComponent<AdManager>();
		
		prefabObj.transform.parent = transform;

		prefabObj = GameObject.Instantiate(m_statsManagerPrefab);

		m_statsManager = prefabObj.GetComponent<StatsManager>();

		prefabObj.transform.parent = transform;

		// Load the AnalyticManager
		prefabObj = GameObject.Instantiate(m_echoAnalyticsManagerPrefab);
		prefabObj.transform.parent = transform;

		// Load the CrashReportManager
		prefabObj = GameObject.Instantiate(m_echoCrashReportManagerPrefab);
		prefabObj.transform.parent = transform;

		prefabObj = GameObject.Instantiate(m_inventoryManagerPrefab);

		m_inventoryManager = prefabObj.GetComponent<InventoryManager>();

		prefabObj.transform.parent = transform;

		SoundManager = Instantiate(m_soundManagerPrefab);
		SoundManager.transform.parent = transform;
		
		prefabObj = GameObject.Instantiate(m_authenticationManagerPrefab);

		m_taldevanAuthenticationMgr = prefabObj.GetComponent<TaldevanAuthenticationManager>();

		prefabObj.transform.parent = transform;

		SocialManager = Instantiate(m_socialManagerPrefab);
		SocialManager.transform.parent = transform;

		prefabObj = GameObject.Instantiate(m_performanceManagerPrefab);

		m_performanceManager = prefabObj.GetComponent<EchoPerformanceManager>();

		prefabObj.transform.parent = transform;

		prefabObj = GameObject.Instantiate(m_assetBundleManagerPrefab);

		m_assetBundleManager = prefabObj.GetComponent<AssetBundles.AssetBundleManager>();

		prefabObj.transform.parent = transform;

		prefabObj = GameObject.Instantiate(m_resourceManagerPrefab);

		m_resourceManager = prefabObj.GetComponent<ResourceManager>();

		prefabObj.transform.parent = transform;
		EconomyManager = Instantiate(m_economyManagerPrefab);
		EconomyManager.transform.parent = transform;

		// Instantiate the Notification Manager
		NotificationManager = Instantiate(m_notificationManagerPrefab);
		NotificationManager.transform.parent = transform;

		// Instantiate the Mission Manager
		MissionManager = Instantiate(m_missionManagerPrefab);
		MissionManager.transform.parent = transform;

		// The next four objects are the same ones PrepForGameRestart destroys and recreates, so
		// each field always points at the newest instance.
		prefabObj = Instantiate(m_aiSpawnerPrefab);
		m_aiSpawner = prefabObj.GetComponent<AiChaserSpawnerScript>();
		prefabObj.transform.parent = transform;

		prefabObj = Instantiate(m_fodderSpawnerPrefab);
		m_fodderSpawner = prefabObj.GetComponent<EndlessFodderSpawner>();
		prefabObj.transform.parent = transform;

		prefabObj = Instantiate(m_laneBuilderPrefab);
		m_laneBuilder = prefabObj.GetComponent<RoadBuilder>();
		prefabObj.transform.parent = transform;

		// Instantiate the camera
		prefabObj = Instantiate(m_cameraManagerPrefab);
		m_cameraMgr = prefabObj.GetComponent<CarCameraMgr>();
		prefabObj.transform.parent = transform;

		// Load the PrefabMap that has global prefabs
		prefabObj = GameObject.Instantiate(m_globalPrefabMapPrefab);
		m_globalPrefabMap = prefabObj.GetComponent<PrefabMap>();
		prefabObj.transform.parent = transform;

		// The global factory is built on the global map once and is never replaced, unlike
		// PrefabFactory, which the PrefabMap setter rebuilds.
		m_globalPrefabFactory = new EchoPrefabFactory(m_globalPrefabMap);

		// Create FTUEManager
		FTUEManager = Instantiate(m_ftueManagerPrefab);
		FTUEManager.transform.parent = transform;

		// Equal width and height counts as portrait. For example, 1920x1080 gives kLandscape, and
		// both 1080x1920 and 1000x1000 give kPortrait.
		if(Screen.width > Screen.height)
		{
			m_currentOrientation = OrientationEnum.kLandscape;
		}
		else
		{
			m_currentOrientation = OrientationEnum.kPortrait;
		}
		
		// Successfully created the EchoServiceLocator, notify the EchoStateMachine.
		EchoSignalManager.Instance.SubscribeToSignal<string>("LoadLevel", LoadLevel);
		// The state machine is constructed before "Initialization Complete" is emitted, so it
		// already exists when the trigger is sent.
		m_stateMachine = new EchoStateMachine();
		EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Initialization Complete");
		// Restart and stop both route to the same rebuild, so the four per-run objects are fresh
		// either way. Because these subscriptions come last, the rebuild can only be triggered
		// after Start has created those objects.
		EchoSignalManager.Instance.SubscribeToSignal("PrepForGameRestart", PrepForGameRestart);
		EchoSignalManager.Instance.SubscribeToSignal("StopGame", PrepForGameRestart); // Make sure aiSpawner, fodderSpawner, laneBuilder and cameraMgr are cleared on StopGame as well.
	}
	
	void Update()
	{
		// An orientation change is signalled only on a transition. Rotating from 1920x1080 to
		// 1080x1920 emits one kPortrait signal, and the following frames at that size emit
		// nothing.
		if (Screen.width > Screen.height)
		{
			if (m_currentOrientation != OrientationEnum.kLandscape)
			{
				m_currentOrientation = OrientationEnum.kLandscape;
				EchoSignalManager.Instance.EmitSignal<OrientationEnum>("OrientationChanged", m_currentOrientation);
			}
		}
		else
		{
			if (m_currentOrientation != OrientationEnum.kPortrait)
			{
				m_currentOrientation = OrientationEnum.kPortrait;
				EchoSignalManager.Instance.EmitSignal<OrientationEnum>("OrientationChanged", m_currentOrientation);
			}
		}
			
			
		// Bullet time is advanced here every frame. Its blend-complete callbacks, registered in
		// Start, come back as the BulletTimeInComplete and BulletTimeOutComplete signals.
		TALDEVANBulletTime.Update();
	}
	
	private void LoadLevel(string levelName)
	{
		// The scene name comes straight from the LoadLevel signal payload. This object and its
		// children survive the scene change because of DontDestroyOnLoad.
		UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
	}

	private void BulletTimeBlendInCallback()
	{
		// Forwards the blend-in completion as a signal with no payload, so listeners need no
		// reference to the bullet-time class.
		EchoSignalManager.Instance.EmitSignal("BulletTimeInComplete");
	}

	private void BulletTimeBlendOutCallback()
	{
		// Same as the blend-in callback, but for the blend-out completion.
		EchoSignalManager.Instance.EmitSignal("BulletTimeOutComplete");
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// We want to reset the LaneBuilder, aiSpawner, fodderSpawner and cameraMgr on a level restart
	/// </summary>
	public void PrepForGameRestart()
	{
		// Each of the four objects goes through the same steps: exterminate the old one with zero
		// delay, clone a fresh one from its prefab, store its component and reparent it. The field
		// is reassigned at once, so later readers get the new instance.
		VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_aiSpawner.gameObject, 0.0f);
		GameObject prefabObj = GameObject.Instantiate(m_aiSpawnerPrefab);
		m_aiSpawner = prefabObj.GetComponent<AiChaserSpawnerScript>();
		prefabObj.transform.parent = transform;

		VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_laneBuilder.gameObject, 0.0f);
		prefabObj = GameObject.Instantiate(m_laneBuilderPrefab);
		m_laneBuilder = prefabObj.GetComponent<RoadBuilder>();
		prefabObj.transform.parent = transform;

		VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_fodderSpawner.gameObject, 0.0f);
		prefabObj = GameObject.Instantiate(m_fodderSpawnerPrefab);
		m_fodderSpawner = prefabObj.GetComponent<EndlessFodderSpawner>();
		prefabObj.transform.parent = transform;

		VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_cameraMgr.gameObject, 0.0f);
		prefabObj = GameObject.Instantiate(m_cameraManagerPrefab);
		m_cameraMgr = prefabObj.GetComponent<CarCameraMgr>();
		prefabObj.transform.parent = transform;
	}
    #endregion

	#region One Shot Prefab Manager Methods

	/// <summary>
	/// Clones the prefab and activates it, so a prefab saved inactive still appears. SetParent
	/// keeps the world position, and the localPosition assignment then places the clone at
	/// _position relative to _parent, or in world space when _parent is null. The clone is not
	/// tracked here, so the caller owns it.
	/// </summary>
	public GameObject InstantiateOneShotPrefab(GameObject _prefab, Transform _parent, Vector3 _position)
	{
		var prefab = GameObject.Instantiate(_prefab);
		prefab.SetActive(true);
		prefab.transform.SetParent(_parent);
		prefab.transform.localPosition = _position;

		return prefab;
	}
	#endregion
}
}
