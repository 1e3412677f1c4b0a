/*
 * Tests the framework core against an engine host in which time moves only through
 * EngineHost.Frame and RunFor. The pool tests build their prefabs by hand under a PrefabHolder,
 * each carrying a TALDEVANPoolable_Generic with a size and an expand type, and give them to a
 * manager that has just been created. Other tests use Boot() to get the start scene's level map
 * and managers, step bullet time by calling Update by hand, check easing results against worked
 * numbers, write save files under DataPath, and read private fields through the Get and Set
 * helpers. Static state such as time scale, target frame rate, bullet time callbacks and the log
 * handler is restored in finally blocks, so later tests start from defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using SimpleLogChannels;
using SimpleXOREncryption;
using UnityEngine;
using VelvaLia.Extentions;
using VelvaLia.Math;
using VelvaLia.Util.API;
using VelvaLia.Util.Impl;
using Xunit;

namespace Tests
{
    /// <summary>The VelvaLia core: pool, prefab factories (on the start's level map), bullet time, maths, coroutines, save helpers, log channels, XOR.</summary>
    public class FrameworkCoreTests : StartTest
    {
        /// <summary>
        /// Builds a prefab parented under the holder. size is the number of copies the pool creates
        /// up front, and expand controls what Get does once no free copy is left.
        /// </summary>
        static GameObject Poolable(GameObject holder, string name, int size, PoolExpandType expand)
        {
            GameObject prefab = new GameObject(name);
            prefab.transform.SetParent(holder.transform);
            TALDEVANPoolable_Generic p = prefab.AddComponent<TALDEVANPoolable_Generic>();
            p._InitialPoolSize = size;
            p._ExpandType = expand;
            return prefab;
        }

        /// <summary>
        /// Unity defers Awake for a component added to an inactive GameObject until that GameObject
        /// is activated, so the manager sets up its pools with the prefab list already filled.
        /// </summary>
        static TALDEVANPoolableManager Manager(params GameObject[] prefabs)
        {
            GameObject go = new GameObject("Pool");
            go.SetActive(false);
            TALDEVANPoolableManager mgr = go.AddComponent<TALDEVANPoolableManager>();
            mgr.PoolablePrefabs.AddRange(prefabs);
            go.SetActive(true);
            return mgr;
        }

        [Fact]
        public void PoolHandsOutRepoolsAndRestoresObjects()
        {
            // Two copies are created at start-up, inactive and parented under the manager.
            GameObject prefab = Poolable(PrefabHolder(), "Shot", 2, PoolExpandType.INCREMENT);
            TALDEVANPoolableManager mgr = Manager(prefab);
            Assert.Equal(2, mgr.transform.childCount);
            Assert.False(mgr.transform.GetChild(0).gameObject.activeSelf);

            // Passing a null parent detaches the object from the manager and places it at the
            // given position.
            GameObject a = mgr.Get(prefab, new Vector3(1, 2, 3), Quaternion.identity, null);
            GameObject b = mgr.Get(prefab, Vector3.zero, Quaternion.identity, null);
            // This third Get goes past the initial two copies. INCREMENT still supplies an object,
            // and afterwards the free list is empty.
            GameObject c = mgr.Get(prefab, Vector3.zero, Quaternion.identity, null);
            Assert.True(a.activeSelf);
            Assert.Null(a.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), a.transform.position);
            Assert.NotNull(c);
            Assert.Empty(mgr.ObjectPool[prefab]);

            // The scale is changed only to show that Repool puts localScale back to one.
            a.transform.localScale = new Vector3(5, 5, 5);
            mgr.Repool(a);
            Assert.False(a.activeSelf);
            Assert.Same(mgr.transform, a.transform.parent);
            Assert.Equal(Vector3.one, a.transform.localScale);
            Assert.True(mgr.IsObjectPooledAndInactive(a));

            // A delayed repool leaves the object active until its second has passed: it is still
            // active at 0.5 s and inactive at 1.1 s.
            mgr.Repool(b, 1f);
            EngineHost.RunFor(0.5f);
            Assert.True(b.activeSelf);
            EngineHost.RunFor(0.6f);
            Assert.False(b.activeSelf);
            // a was repooled before b, and Get hands it out first. Free copies go out in the order
            // they came back.
            Assert.Same(a, mgr.Get(prefab));

            // a delayed repool leaves its object alone once it was repooled and handed out again
            mgr.Repool(c, 1f);
            // c is repooled at once and then handed out again at the next step but one, so when
            // the pending delayed repool fires it must leave the live c alone.
            mgr.Repool(c);
            Assert.Same(b, mgr.Get(prefab));
            Assert.Same(c, mgr.Get(prefab));
            EngineHost.RunFor(1.1f);
            Assert.True(c.activeSelf);
            Assert.False(mgr.IsObjectPooledAndInactive(c));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void PoolGrowsByExpandTypeAndDestroysWhatItDidNotPool()
        {
            GameObject holder = PrefabHolder();
            GameObject twice = Poolable(holder, "Double", 2, PoolExpandType.DOUBLE);
            GameObject fixedSize = Poolable(holder, "Fixed", 1, PoolExpandType.NONE);
            GameObject plain = new GameObject("Plain");
            plain.transform.SetParent(holder.transform);
            TALDEVANPoolableManager mgr = Manager(twice, fixedSize);

            // The first two Gets use up the initial copies. The third finds the free list empty
            // and grows the pool, after which exactly one copy is left free.
            for (int i = 0; i < 3; i++) mgr.Get(twice);
            Assert.Single(mgr.ObjectPool[twice]);

            Assert.NotNull(mgr.Get(fixedSize));
            // With NONE and a size of 1, the second request gets null instead of a new copy.
            Assert.Null(mgr.Get(fixedSize));

            // A prefab without a poolable component is still instantiated by Get, but the manager
            // destroys it on Repool because it never pooled it. Unity destroys objects at the end
            // of the frame, hence the Frame call before the overloaded null check.
            GameObject loose = mgr.Get(plain, Vector3.zero, Quaternion.identity, null);
            Assert.NotNull(loose);
            mgr.Repool(loose);
            EngineHost.Frame();
            Assert.True(loose == null);
        }

        [Fact]
        public void PoolRecreatesDestroyedMembersAndRepoolsOrRefillsEverything()
        {
            GameObject holder = PrefabHolder();
            GameObject prefab = Poolable(holder, "Spark", 2, PoolExpandType.NONE);
            TALDEVANPoolableManager mgr = Manager(prefab);
            // Destroying a pool member behind the manager's back: the two Gets afterwards still
            // return two distinct live objects, so destroyed members are created again.
            UnityEngine.Object.Destroy(mgr.transform.GetChild(0).gameObject);
            EngineHost.Frame();
            GameObject a = mgr.Get(prefab), b = mgr.Get(prefab);
            Assert.True(a != null && a.activeSelf);
            Assert.NotSame(a, b);

            // Returns both handed-out copies to the free list.
            mgr.RepoolAllLiveObjectsOfType(prefab);
            Assert.False(a.activeSelf || b.activeSelf);
            Assert.Equal(2, mgr.ObjectPool[prefab].Count);
            // Flushing destroys the old copies, which is visible after a frame, and builds a fresh
            // pool at the initial size of 2.
            mgr.FlushAndInitPool();
            EngineHost.Frame();
            Assert.True(a == null && b == null);
            Assert.Equal(2, mgr.ObjectPool[prefab].Count);

            GameObject other = Poolable(holder, "Smoke", 3, PoolExpandType.NONE);
            GameObject plain = new GameObject("Plain");
            plain.transform.SetParent(holder.transform);
            // A prefab added after start-up gets its pool built at once, three copies for "Smoke".
            // The plain prefab, which has no poolable component, is not pooled.
            mgr.AddPoolablePrefab(other);
            mgr.AddPoolablePrefab(plain);
            Assert.Equal(3, mgr.ObjectPool[other].Count);
            Assert.False(mgr.IsPrefabPooled(plain));
        }

        [Fact]
        public void PrefabFactorySpawnsFromTheMapAndDestroys()
        {
            IPrefabFactory factory = Boot().PrefabFactory;

            // Looks up category "Signs" and key "Meter" in the level map. The assertions expect an
            // active clone of a prefab named "MeterSign" at the given position.
            GameObject sign = factory.GetSpecific("Signs", "Meter", new Vector3(0, 0, 10), Quaternion.identity);
            Assert.Equal("MeterSign(Clone)", sign.name);
            Assert.Equal(10f, sign.transform.position.z);
            Assert.True(sign.activeInHierarchy);
            // An unknown key, or an unknown category for GetRandom, gives null rather than an
            // exception.
            Assert.Null(factory.GetSpecific("Signs", "Nope", Vector3.zero));
            Assert.Null(factory.GetRandom("Nothing"));
            GameObject random = factory.GetRandom("Signs");
            Assert.Equal("MeterSign(Clone)", random.name);

            // A delay of 0 is destroyed by the end of the frame. The extension method with 0.5 s
            // keeps its object alive until that time has passed.
            factory.Exterminate(sign, 0f);
            random.Exterminate(0.5f);
            EngineHost.Frame();
            Assert.True(sign == null);
            Assert.False(random == null);
            EngineHost.RunFor(0.5f);
            Assert.True(random == null);
        }

        [Fact]
        public void PoolablePrefabFactoryRoutesPoolablesThroughThePool()
        {
            TALDEVANPoolableManager mgr = Boot().PoolableManager;
            // The factory reads the same level map as Boot but sends poolable prefabs through the
            // booted pool manager.
            TALDEVANPoolablePrefabFactory factory = new TALDEVANPoolablePrefabFactory(BootScene.LevelMap, mgr);

            // the start's health pickup is poolable (8 to begin with), its meter sign is not
            factory.LoadStartup();
            Assert.Equal(8, mgr.ObjectPool[BootScene.LevelMap.GetPrefab("Weapon Pickups", "HealthPickup")].Count);
            GameObject pickup = factory.GetSpecific("Weapon Pickups", "HealthPickup", new Vector3(4, 0, 0));
            // The pooled pickup stays parented under the manager, whereas the non-poolable sign is
            // instantiated with no parent.
            Assert.Same(mgr.transform, pickup.transform.parent);
            Assert.Equal(new Vector3(4, 0, 0), pickup.transform.position);
            GameObject sign = factory.GetSpecific("Signs", "Meter", Vector3.zero);
            Assert.Null(sign.transform.parent);

            // Exterminate returns pooled objects to the pool and destroys the rest.
            factory.Exterminate(pickup, 0f);
            factory.Exterminate(sign, 0f);
            EngineHost.Frame();
            Assert.True(mgr.IsObjectPooledAndInactive(pickup));
            Assert.True(sign == null);
        }

        [Fact]
        public void BulletTimeBlendsTimeScaleInAndOut()
        {
            int oldRate = Application.targetFrameRate;
            // 60 fps sets the expected fixedDeltaTime of 1/60 checked after the blend out.
            Application.targetFrameRate = 60;
            try
            {
                // Clears callbacks and bullet time state that an earlier test may have left behind
                // before counting blends.
                TALDEVANBulletTime.SetBlendCompleteCallbacks(null, null);
                TALDEVANBulletTime.Deactivate();
                int blendedIn = 0, blendedOut = 0;
                TALDEVANBulletTime.SetBlendCompleteCallbacks(() => blendedIn++, () => blendedOut++);
                TALDEVANBulletTime.ActivateIn(0f, 0.01f, 0.05f);
                // The loop is capped at 100 updates so that a blend which never completes fails
                // the test instead of hanging it. Each step asserts that the time scale is already
                // below 1.
                for (int i = 0; i < 100 && TALDEVANBulletTime.Mode != TALDEVANBulletTime.BulletTimeMode.eBulletTimeOn; i++)
                {
                    TALDEVANBulletTime.Update();
                    Assert.True(Time.timeScale < 1f);
                }
                Assert.Equal(0f, Time.timeScale);
                // The blend-in callback fires exactly once, when the target scale of 0 is reached.
                Assert.Equal(1, blendedIn);

                TALDEVANBulletTime.ActivateOut(0.01f, 0.05f);
                for (int i = 0; i < 100 && TALDEVANBulletTime.Active; i++) TALDEVANBulletTime.Update();
                // Blending out brings the time scale back to 1 and fixedDeltaTime back to one
                // frame at the target rate.
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(1, blendedOut);
                Assert.Equal(1f / 60f, Time.fixedDeltaTime, 6);

                // with a duration it holds the target for that long (unscaled), then blends out by itself
                TALDEVANBulletTime.ActivateWithDuration(0.5f, 0.5f, 0.5f, 0.5f, 0.01f);
                int frames = 0;
                for (; frames < 200 && TALDEVANBulletTime.Active; frames++)
                {
                    // EngineHost.Frame advances unscaled time, which the hold duration is measured
                    // in. The loop stops after 200 frames at most.
                    EngineHost.Frame();
                    TALDEVANBulletTime.Update();
                }
                Assert.InRange(frames, 30, 60);
                Assert.Equal(2, blendedIn);
                Assert.Equal(2, blendedOut);
            }
            finally
            {
                TALDEVANBulletTime.SetBlendCompleteCallbacks(null, null);
                TALDEVANBulletTime.Deactivate();
                Application.targetFrameRate = oldRate;
            }
        }

        [Fact]
        public void EasingStepsTowardTheTargetAndWrapsAngles()
        {
            // Each step covers the given fraction of the gap: 0 + 0.2 × 10 = 2.
            Assert.Equal(2f, TALDEVANMath.SmoothEasyIn(0f, 10f, 0.2f, 0.5f));
            // The gap of 0.3 is below the last argument, 0.5, so the value snaps to 10 instead of
            // stepping to 9.76.
            Assert.Equal(10f, TALDEVANMath.SmoothEasyIn(9.7f, 10f, 0.2f, 0.5f));
            // Moving downward from 10 to 0 with 0.1: the gap is 10, so the result is 10 − 1 = 9.
            Assert.Equal(9f, TALDEVANMath.SmoothEasyIn(10f, 0f, 0.1f, 0.5f));
            // The vector version steps each component by the same rule: 20% of 10 and of −10.
            Assert.Equal(new Vector3(2, -2, 0), TALDEVANMath.SmoothEasyIn(Vector3.zero, new Vector3(10, -10, 0), 0.2f, 0.5f));

            // 3 -> -3 is shorter the other way round: it moves up, crosses PI and wraps
            float a = TALDEVANMath.SmoothEasyInAngle(3f, -3f, 0.1f, 0.01f);
            // The shorter way from 3 to −3 is 2π − 6 ≈ 0.2832 upward. 10% of that gives 3 + 0.0283
            // = 3.0283.
            Assert.Equal(3.0283f, a, 3);
            for (int i = 0; i < 10; i++) a = TALDEVANMath.SmoothEasyInAngle(a, -3f, 0.1f, 0.01f);
            // Ten more steps carry the value past π, where it wraps to the negative side just
            // below −3.
            Assert.InRange(a, -3.15f, -3f);

            // quaternions ease in degrees
            Quaternion from = Quaternion.Euler(0f, 10f, 0f), to = Quaternion.Euler(0f, 20f, 0f);
            // Half of the 10° gap between 10° and 20° gives 15°.
            Assert.Equal(15f, TALDEVANMath.SmoothEasyInAngle(from, to, 0.5f, 0f).eulerAngles.y, 2);
            // A factor of 1 reaches the target in a single step.
            Assert.Equal(20f, TALDEVANMath.SmoothEasyInAngleTC(from, to, 1f, 0f).eulerAngles.y, 2);

            // a frame twice the target frame time compounds the step: 1 - 0.8^2 of the gap
            int oldRate = Application.targetFrameRate;
            float oldFrame = EngineHost.FrameTime;
            try
            {
                Application.targetFrameRate = 30;
                EngineHost.FrameTime = 1f / 15f;
                // The frame has to run so that the new frame time becomes the delta the TC variant
                // reads. With a 1/15 s frame at a 30 fps target, 1 − 0.8² = 0.36 of the gap of 10
                // is 3.6.
                EngineHost.Frame();
                Assert.Equal(3.6f, TALDEVANMath.SmoothEasyInTC(0f, 10f, 0.2f, 0.1f), 4);
            }
            finally
            {
                Application.targetFrameRate = oldRate;
                EngineHost.FrameTime = oldFrame;
            }
        }

        /// <summary>
        /// Coroutine host that raises Done once an unscaled wait has elapsed.
        /// </summary>
        class Waiter : MonoBehaviour
        {
            public bool Done;
            public System.Collections.IEnumerator Wait(float s)
            {
                yield return TALDEVANCoroutines.WaitForUnscaledSeconds(s);
                Done = true;
            }
        }

        [Fact]
        public void UnscaledWaitRunsWhileTimeIsStopped()
        {
            Waiter w = new GameObject("W").AddComponent<Waiter>();
            // With the time scale at 0, a scaled wait would never end. The unscaled one is not
            // done at 0.4 s and is done by 0.6 s.
            Time.timeScale = 0f;
            try
            {
                w.StartCoroutine(w.Wait(0.5f));
                EngineHost.RunFor(0.4f);
                Assert.False(w.Done);
                EngineHost.RunFor(0.2f);
                Assert.True(w.Done);
            }
            finally { Time.timeScale = 1f; }
        }

        /// <summary>
        /// The save graph holds a list typed by the base class Part but containing a Ram, so
        /// loading must bring the subclass back, together with a Guid.
        /// </summary>
        [Serializable]
        public class Save
        {
            public int Coins;
            public List<string> Cars = new List<string>();
            public List<Part> Parts = new List<Part>();
            public Guid Id;
        }

        [Serializable]
        public class Part
        {
            public string Name;
        }

        [Serializable]
        public class Ram : Part
        {
            public int Force;
        }

        /// <summary>
        /// Exposes the protected properties, validators and fixers of the tolerant base. The
        /// serialization constructor passes its info to the base so that the properties survive a
        /// load.
        /// </summary>
        [Serializable]
        public class Profile : TALDEVANTolerantSerializable
        {
            public Profile() { }
            protected Profile(SerializationInfo info, StreamingContext context) : base(info, context) { }
            public Dictionary<string, object> Props { get { return properties; } }
            /// <summary>
            /// Registers a check that coins is not negative, and a fixer that resets coins to 0.
            /// </summary>
            public void Guard() { AddValidator("coins", () => (int)properties["coins"] >= 0); AddFixer("coins", () => properties["coins"] = 0); }
            public bool Valid() { return ValidateAll(); }
            public void Fix() { FixInvalidAll(); }
        }

        [Fact]
        public void DataWriterSavesAndLoadsBinaryData()
        {
            TALDEVANDataWriter writer = new GameObject("Writer").AddComponent<TALDEVANDataWriter>();
            Guid id = Guid.NewGuid();
            writer.WriteData(new Save { Coins = 42, Cars = { "Rover" }, Parts = { new Ram { Name = "Ram", Force = 3 } }, Id = id }, "save.dat");
            // WriteData writes its file under DataPath, using the given name.
            Assert.True(File.Exists(Path.Combine(DataPath, "save.dat")));
            writer.ReadData("save.dat", out Save loaded);
            Assert.Equal(42, loaded.Coins);
            Assert.Equal("Rover", loaded.Cars[0]);
            Assert.Equal(3, ((Ram)loaded.Parts[0]).Force);
            Assert.Equal(id, loaded.Id);

            // A missing file gives a new default instance rather than null or an exception.
            writer.ReadData("missing.dat", out Save fresh);
            Assert.Equal(0, fresh.Coins);
            // Capture is not marked Serializable, so writing it throws ArgumentException.
            Assert.Throws<ArgumentException>(() => writer.WriteData(new Capture(), "bad.dat"));

            // the tolerant base keeps its properties through a save, and drops what a later version trims
            Profile p = new Profile();
            p.Props["name"] = "Ann";
            // −5 is stored so that the validator added later fails. "old" is stored so that Trim
            // has something to drop.
            p.Props["coins"] = -5;
            p.Props["old"] = 1;
            writer.WriteData(p, "profile.dat");
            writer.ReadData("profile.dat", out Profile back);
            Assert.Equal("Ann", back.Props["name"]);
            // Trim keeps only the listed keys.
            back.Trim(new List<string> { "name", "coins" });
            Assert.False(back.Props.ContainsKey("old"));
            back.Guard();
            Assert.False(back.Valid());
            back.Fix();
            Assert.Equal(0, back.Props["coins"]);
            Assert.True(back.Valid());

            // a save replaced by another file is refused before the type it names is built
            File.Copy(Path.Combine(DataPath, "profile.dat"), Path.Combine(DataPath, "save.dat"), true);
            Assert.Throws<SerializationException>(() => writer.ReadData("save.dat", out Save swapped));
        }

        [Fact]
        public void SerializedDictionariesSetReplaceAndRemove()
        {
            TALDEVANSerializedDictionaryString d = new TALDEVANSerializedDictionaryString();
            d["a"] = "x";
            d["a"] = "y";
            // Setting an existing key replaces the value in its entry instead of adding a second
            // one.
            Assert.Single(d.entries);
            Assert.Equal("y", d["a"]);
            Assert.Equal("y", d.entries[0].value);
            // Assigning null removes the entry, and reading a missing key afterwards gives null.
            d["a"] = null;
            Assert.Empty(d.entries);
            Assert.Null(d["a"]);

            TALDEVANSerializableHashSet<int> set = new TALDEVANSerializableHashSet<int> { 1, 2 };
            // OnBeforeSerialize copies the set into the private serializedItems list, which is
            // read here through reflection.
            set.OnBeforeSerialize();
            List<int> saved = Get<List<int>>(set, "serializedItems");
            Assert.Equal(new[] { 1, 2 }, saved);
            TALDEVANSerializableHashSet<int> loaded = new TALDEVANSerializableHashSet<int>();
            Set(loaded, "serializedItems", new List<int> { 2, 2, 3 });
            // Deserializing rebuilds the set from the list, so the duplicate 2 collapses and {2,
            // 2, 3} becomes two items.
            loaded.OnAfterDeserialize();
            Assert.Equal(2, loaded.Count);
            Assert.Contains(3, loaded);

            // deserialized in place after an item left the saved list, it holds just the saved items
            Set(loaded, "serializedItems", new List<int> { 3 });
            loaded.OnAfterDeserialize();
            Assert.Equal(new[] { 3 }, loaded);
        }

        /// <summary>
        /// Log handler that records each formatted message, or each exception message, in order.
        /// </summary>
        class Capture : ILogHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) { Lines.Add(string.Format(format, args)); }
            public void LogException(Exception exception, UnityEngine.Object context) { Lines.Add(exception.Message); }
        }

        [Fact]
        public void LogChannelsStoreMessagesAndTheHandlerWritesTheFile()
        {
            SLCData data = ScriptableObject.CreateInstance<SLCData>();
            data.Log("hi", "Net", LogType.Warning);
            // A message logged without a channel still appears in "ALL", which collects every line
            // in the form "[Type]: message\n".
            data.Log("plain");
            Assert.Equal("[Warning]: hi\n", data.GetChannelLog("Net"));
            Assert.Equal("[Warning]: hi\n[Log]: plain\n", data.GetChannelLog("ALL"));
            Assert.Equal(SLCData.kLimeGreen, data.GetChannelColor("Net"));
            // Clearing a channel also removes its lines from "ALL".
            data.Clear("Net");
            Assert.Equal("", data.GetChannelLog("Net"));
            Assert.Equal("[Log]: plain\n", data.GetChannelLog("ALL"));

            int heard = 0;
            Action listener = () => heard++;
            // The listener is called on each SLC.Log while it is subscribed, so the call made
            // after removal is not counted.
            SLC.AddListener(listener);
            ILogHandler previous = Debug.logger.logHandler;
            Capture console = new Capture();
            try
            {
                SLC.Log("through the facade", "Net");
                SLC.RemoveListener(listener);
                SLC.Log("not heard", "Net");
                Assert.Equal(1, heard);
                // s_data is private and static, so it is read through reflection.
                SLCData shared = (SLCData)typeof(SLC).GetField("s_data", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Contains("[Log]: through the facade\n", shared.GetChannelLog("Net"));

                Debug.logger.logHandler = console;
                // Constructing the handler installs it as Debug.logger.logHandler, and it still
                // passes each message on to the handler that was there before, here the Capture.
                SLCLogHandler handler = new SLCLogHandler();
                Assert.Same(handler, Debug.logger.logHandler);
                // The assertion below reads SLCLog.txt under DataPath, whatever argument is passed
                // here.
                handler.EnableFileLog("ignored");
                Debug.Log("to the file");
                handler.CloseFileLog();
                // After CloseFileLog a message still reaches the console and the Unity console
                // channel, but not the file.
                Debug.Log("after close");
                Assert.Equal("to the file" + Environment.NewLine, File.ReadAllText(Path.Combine(DataPath, "SLCLog.txt")));
                Assert.Equal(new[] { "to the file", "after close" }, console.Lines);
                Assert.Contains("[Log]: after close\n", shared.GetChannelLog(SLCData.kUnityConsoleChannelName));
            }
            finally
            {
                SLC.RemoveListener(listener);
                Debug.logger.logHandler = previous;
            }
        }

        [Fact]
        public void XorHidesTheTextAndUndoesItself()
        {
            string json = "{\"a\":1}";
            // Running the same function on its output must give back the input. The single
            // character check only fixes one output value.
            string hidden = EncryptorDecryptor.EncryptDecrypt(json);
            Assert.Equal('\u00E0', hidden[2]);
            Assert.Equal(json, EncryptorDecryptor.EncryptDecrypt(hidden));
        }
    }
}
