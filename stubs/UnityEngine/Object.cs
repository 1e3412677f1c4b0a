// Stand-in for UnityEngine.Object (Unity is not available here): identity, destroy-compares-null (so does a component
// made with new, on no object), Instantiate with the serialized fields copied and references inside the copied
// hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        readonly int m_instanceId = ++s_nextId;
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public int GetInstanceID() { return m_instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }
        public override int GetHashCode() { return m_instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed || (o is Component c && c.m_gameObject == null); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so any live object is destroyed at once; Unity refuses
        /// to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        internal virtual void DestroyNow() { m_destroyed = true; }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T o in FindObjectsOfType<T>()) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                    if (c is T t && (!(c is Behaviour b) || b.enabled)) found.Add(t);
                if (go is T g) found.Add(g);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Dictionary<object, object> single = new Dictionary<object, object> { { original, copy } };
                CopySerializedFields(original, copy, single);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject root = CopyHierarchy(sourceGo, map);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component src && !(src is Transform))
                    CopySerializedFields(src, pair.Value, map);
            root.name = sourceGo.name + "(Clone)";
            Transform t = root.transform;
            Transform srcT = sourceGo.transform;
            t.localScale = srcT.localScale;
            if (position.HasValue)
            {
                t.localPosition = position.Value;
                t.localRotation = rotation.Value;
                if (parent != null) t.SetParent(parent, true);
            }
            else
            {
                // Without a position, the clone takes the original's local position and rotation
                // as its own, so a clone of a child object made with no parent lands at those
                // local values in world space, whereas Unity keeps the original's world position
                // and rotation.
                t.localPosition = srcT.localPosition;
                t.localRotation = srcT.localRotation;
                if (parent != null) t.SetParent(parent, worldPositionStays);
            }
            root.ActivateTree();
            return (Object)map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, src.transform.GetType() == typeof(RectTransform));
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
                childCopy.transform.localScale = child.localScale;
                if (child is RectTransform rs) ((RectTransform)childCopy.transform).CopyRectFrom(rs);
            }
            if (src.transform is RectTransform r) ((RectTransform)go.transform).CopyRectFrom(r);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_serializedFields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_serializedFields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine" && t != type && IsEngineBase(t)) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    // stand-in components of the engine and libraries keep all their state, as Unity's native side does
                    if (!serialized && t.Assembly == typeof(Object).Assembly) serialized = true;
                    if (serialized && IsSerializableType(f.FieldType)) fields.Add(f);
                }
            }
            FieldInfo[] result = fields.ToArray();
            s_serializedFields[type] = result;
            return result;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // The check recurses into the element type, so nested containers such as int[][] or
            // List<List<int>> count as serializable here, whereas Unity's serializer skips them.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.Assembly != typeof(Object).Assembly) return false;
            return t.IsSerializable || t.Assembly == typeof(Object).Assembly;
        }

        internal static void CopySerializedFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            // A null array, list or serializable class value stays null in the copy here, whereas
            // Unity's serializer hands back an empty array or list, or a new default instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (!IsSerializableType(t)) return value;
            // like Unity's serializer, a class without a parameterless constructor is made without running one
            object clone = t.IsValueType ? value : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            // Every instance field of a nested value is copied, including private fields without
            // SerializeField and delegates, whereas Unity copies only the fields its serializer
            // keeps and leaves the rest at their constructed values.
            for (Type declaring = t; declaring != null && declaring != typeof(object); declaring = declaring.BaseType)
                foreach (FieldInfo f in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly || t.IsValueType) f.SetValue(clone, CloneValue(f.GetValue(value), map));
            return clone;
        }
    }
}
