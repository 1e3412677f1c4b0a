using System;
using System.Collections.Generic;
using Echo;
using UnityEngine;
using VelvaLia;

namespace Tests
{
    /// <summary>
    /// Base of the core tests: the start's hub and level (StartTest), booted by Boot(); the state triggers are recorded.
    /// A test sets the few values it needs on the start's prefabs before booting (its missions, the loot box's items).
    /// </summary>
    public abstract class CoreTest : StartTest
    {
        protected readonly List<MissionManifest> Missions = new List<MissionManifest>();
        protected readonly List<string> Triggers = new List<string>();

        protected CoreTest()
        {
            EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", Triggers.Add);
        }

        protected static EchoServiceLocator HubPrefab { get { return BootScene.Hub; } }
        protected static EchoServiceLocator Hub { get { return EchoServiceLocator.singleton; } }
        protected static GameInfo Info { get { return Hub.GameInfo; } }

        /// <summary>The start's car list, as the "initial_cml" bundle holds it (Spectre, Roadster, Bolt).</summary>
        protected static List<CarManifest> Cars
        {
            get { return Get<List<CarManifest>>(BootScene.Holder.transform.Find("InitCars_CML").GetComponent<CarManifestList>(), "m_carManifests"); }
        }

        /// <summary>The start's UIManager, with a blank dialog for each name the start does not hold.</summary>
        protected static UIManager UI(params string[] dialogs)
        {
            foreach (string name in dialogs)
                if (!BootScene.UIPrefabs.Exists(d => d.name == name))
                {
                    GameObject dialog = BootScene.Prefab(name);
                    dialog.AddComponent<RectTransform>();
                    BootScene.UIPrefabs.Add(dialog.AddComponent<LoadingUISpinner>());
                }
            return UIManager.singleton;
        }

        /// <summary>Gives the start's loot box this one item.</summary>
        protected static void Loot(string item)
        {
            InventoryManager inventory = BootScene.HubPrefab<InventoryManager>("m_inventoryManagerPrefab");
            Set(Get<List<LootBoxManifest>>(inventory, "m_lootBoxes")[0], "m_lootItems", new List<LootItem> { new LootItem { itemName = item, lootPriority = 1 } });
        }

        /// <summary>A mission prefab with one complete condition of type T, in place of the start's missions.</summary>
        protected T Mission<T>(string id, int stars = 1) where T : MissionCompleteConditionBase
        {
            T condition = null;
            Missions.Add(BootScene.Mission<T>(id, "loc_" + id, stars, c => condition = c));
            Set(Get<MissionManager>(HubPrefab, "m_missionManagerPrefab"), "Manifests", Missions.ToArray());
            return condition;
        }

        protected static T Add<T>(string name, Action<T> init = null) where T : Component
        {
            T c = BootScene.Prefab(name).AddComponent<T>();
            init?.Invoke(c);
            return c;
        }

        /// <summary>Counts the emits of a signal without payload on the game hub.</summary>
        protected static Func<int> Count(string signal)
        {
            int n = 0;
            EchoSignalManager.Instance.SubscribeToSignal(signal, () => n++);
            return () => n;
        }
    }
}
