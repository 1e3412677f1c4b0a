using System.Collections.Generic;
using Echo;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Base of the core tests: the start's hub and level (StartTest), booted by Boot(); the state triggers are recorded.
    /// A test sets the few values it needs on the start's prefabs before booting (a mission's, the loot box's items).
    /// </summary>
    public abstract class CoreTest : StartTest
    {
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
            get { return Get<List<CarManifest>>(Prefab<CarManifestList>("InitCars_CML"), "m_carManifests"); }
        }

        /// <summary>Gives the start's loot box this one item.</summary>
        protected static void Loot(string item)
        {
            InventoryManager inventory = BootScene.HubPrefab<InventoryManager>("m_inventoryManagerPrefab");
            Set(Get<List<LootBoxManifest>>(inventory, "m_lootBoxes")[0], "m_lootItems", new List<LootItem> { new LootItem { itemName = item, lootPriority = 1 } });
        }

        /// <summary>The start's prefab of this name, and a component of it.</summary>
        protected static GameObject Prefab(string name) => BootScene.Holder.transform.Find(name).gameObject;
        protected static T Prefab<T>(string name) => Prefab(name).GetComponent<T>();

        /// <summary>A new prefab with this component, for a part the start does not have.</summary>
        protected static T Add<T>(string name) where T : Component => BootScene.Prefab(name).AddComponent<T>();
    }
}
