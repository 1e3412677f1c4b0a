using System;
using System.Collections.Generic;
using Echo;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using VelvaLia;

namespace Tests
{
    /// <summary>
    /// Base of the screen tests: a hub whose managers are made on demand (woken once their fields
    /// are set), a UIManager under a canvas showing the dialog prefabs a test builds (the start's
    /// screen builders, BootScene.AddGarage and the like, build theirs into it), and the state
    /// triggers seen.
    /// </summary>
    public abstract class ScreensTest : GameTest
    {
        protected readonly GameObject Holder;
        protected readonly EchoServiceLocator Hub;
        protected readonly GameInfo Info;
        protected readonly List<string> Triggers = new List<string>();
        readonly List<UIDialogBase> m_dialogs = new List<UIDialogBase>();
        UIManager m_ui;

        protected ScreensTest()
        {
            Holder = PrefabHolder();
            BootScene.Holder = Holder;
            BootScene.UIPrefabs = m_dialogs;
            BootScene.WeaponManifests = new List<WeaponManifest>();
            GameObject hub = new GameObject("EchoServiceLocator");
            hub.SetActive(false);
            Hub = hub.AddComponent<EchoServiceLocator>();
            EchoServiceLocator.singleton = Hub;
            Info = Manager<GameInfo>("m_gameInfo", g => g.m_initCarUnlocks = ScriptableObject.CreateInstance<InventoryManifest>());
            EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", Triggers.Add);
        }

        /// <summary>A manager on its own object, handed to the hub field, then woken.</summary>
        protected T Manager<T>(string field, Action<T> init = null) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T manager = go.AddComponent<T>();
            init?.Invoke(manager);
            if (field != null) Set(Hub, field.StartsWith("m_") ? field : "<" + field + ">k__BackingField", manager);
            go.SetActive(true);
            return manager;
        }

        /// <summary>An object the hub hands out that stays asleep: the screens only read and set it.</summary>
        protected T Sleeping<T>(string field) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T component = go.AddComponent<T>();
            Set(Hub, field.StartsWith("m_") ? field : "<" + field + ">k__BackingField", component);
            return component;
        }

        /// <summary>The sound manager with one short clip for each name the screens play, and its pool.</summary>
        protected SoundManager Sound()
        {
            Manager<VelvaLia.Util.Impl.TALDEVANPoolableManager>("PoolableManager");
            AudioMixerGroup group = new AudioMixerGroup();
            AudioSource source = Add<AudioSource>("Source", Holder.transform);
            string[] names = { "Garage Car cycle", "New Mission Slide", "UI Music", "Results countdowns", "Results XP bar", "Looping Coin", "Level Up", "Successful IAP" };
            return Manager<SoundManager>("SoundManager", s =>
            {
                s.m_clips = Array.ConvertAll(names, n => new SoundManager.NamedClip { m_name = n, m_mixerGroup = group, m_clips = new[] { AudioClip.Create(n, 4410, 1, 44100, false) } });
                s.m_groupSettings = new SoundManager.MixerGroupSettings[0];
                s.m_soundSourcePrefab = source;
                s.MenuSnapshot = new AudioMixerSnapshot();
            });
        }

        /// <summary>A mission prefab, done after a few shots of weapon "w0".</summary>
        protected MissionManifest MissionPrefab(string id, int shots = 3)
        {
            MissionManifest mission = Add<MissionManifest>(id, Holder.transform);
            Set(mission, "m_missionId", id);
            Set(mission, "m_missionName", "loc_" + id);
            FireShotsCondition condition = Add<FireShotsCondition>("Condition", mission.transform);
            Set(condition, "weaponId", "w0");
            Set(condition, "numShots", shots);
            return mission;
        }

        /// <summary>The mission manager with these prefabs; the next refresh is an hour away.</summary>
        protected MissionManager Missions(params MissionManifest[] prefabs)
        {
            Info.AddInventoryItemToCategory("MissionsCategory", MissionManager.kMissionRefreshTimeKey, DateTime.Now.AddHours(1).ToString());
            return Manager<MissionManager>("MissionManager", m => Set(m, "Manifests", prefabs));
        }

        protected UIManager Ui
        {
            get
            {
                if (m_ui != null) return m_ui;
                GameObject go = new GameObject("UI", typeof(RectTransform));
                go.SetActive(false);
                go.AddComponent<Canvas>().worldCamera = new GameObject("UICamera").AddComponent<Camera>();
                m_ui = go.AddComponent<UIManager>();
                Set(m_ui, "UIPrefabs", m_dialogs);
                go.SetActive(true);
                return m_ui;
            }
        }

        protected T Show<T>(string name, object parameter = null) where T : UIDialogBase
        {
            return (T)Ui.ShowDialog(name, parameter);
        }

        protected static void Press(string button, object parameter = null)
        {
            TaldevanSignalManager.Instance.EmitSignal<string, object>("UIButtonPressed", button, parameter);
        }

        protected static GameObject Node(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        protected static T Add<T>(string name, Transform parent) where T : Component
        {
            return Node(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>A dialog prefab named as UIManager shows it; plain dialogs stand for other areas' screens.</summary>
        protected T Dialog<T>(string name) where T : UIDialogBase
        {
            T dialog = Add<T>(name, Holder.transform);
            m_dialogs.Add(dialog);
            return dialog;
        }

        protected void PlainDialogs(params string[] names)
        {
            foreach (string name in names) Dialog<ScreensPlainDialog>(name);
        }

        protected static SignalButton SignalButton(string name, Transform parent, string signal, int param = 0)
        {
            SignalButton button = Add<SignalButton>(name, parent);
            button.OnClickSignal = signal;
            button.ParameterType = VelvaLia.SignalButton.SignalButtonParamType.Int;
            button.IntParam = param;
            return button;
        }

        protected static void AssertNoExceptions()
        {
            Xunit.Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>A screen of another area, shown by name only; it keeps the parameter it was shown with.</summary>
    public class ScreensPlainDialog : UIDialogBase
    {
        public object Parameter;

        public override void OnShow(object parameter = null)
        {
            base.OnShow(parameter);
            Parameter = parameter;
        }
    }
}
