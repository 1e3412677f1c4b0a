/*
 * Lets a hash set and string-keyed dictionaries be stored by Unity's serializer. The hash set
 * keeps its live data in a HashSet and copies it to and from a serialized list in Unity's
 * serialization callbacks. Each dictionary keeps its pairs in a public entries list, where each
 * pair holds its key in the field name and its value in a field of its own, with the Key and Value
 * properties redirected to those fields. The generic template builds pairs through a
 * KVTConstructor delegate that each concrete dictionary supplies. The two scriptable dictionaries
 * repeat the same list logic with fixed pair types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VelvaLia.Extentions
{
    [Serializable]
    public class TALDEVANSerializableHashSet<T> : ISerializationCallbackReceiver, ICollection<T>
    {
        /// <summary>
        /// Live storage used by every set operation; it is private with no SerializeField, so its
        /// contents reach saved data only through serializedItems.
        /// </summary>
        private HashSet<T> m_setInternal;

        /// <summary>
        /// Copy of the set that Unity writes; it matches the set only right after
        /// OnBeforeSerialize, and OnAfterDeserialize reads it back.
        /// </summary>
        [SerializeField]
        private List<T> serializedItems;

        public TALDEVANSerializableHashSet()
        {
            m_setInternal = new HashSet<T>();
            serializedItems = new List<T>();
        }

		#region IEnumerable
		/// <summary>
		/// The cast boxes HashSet's struct enumerator so it can be returned as the non-generic
		/// interface.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return (System.Collections.IEnumerator)m_setInternal.GetEnumerator ();
		}
		#endregion

		#region ICollection
		public int Count 
		{
			get	{
				return m_setInternal.Count;
			}
		}

		public bool IsReadOnly 
		{
			get {
				return false;
			}
		}

		/// <summary>
		/// Adding an element already present leaves the set unchanged, and HashSet's false result
		/// is dropped, so callers can't tell.
		/// </summary>
		public void Add (T item)
		{
			m_setInternal.Add (item);
		}

		public void Clear ()
		{
			m_setInternal.Clear ();
		}

		public bool Contains (T item)
		{
			return m_setInternal.Contains (item);
		}

		public void CopyTo (T[] array, int arrayIndex)
		{
			m_setInternal.CopyTo (array, arrayIndex);
		}

		/// <summary>
		/// This and the set operations below forward straight to the inner HashSet, so they change
		/// or test the live data, not serializedItems.
		/// </summary>
		public void ExceptWith (IEnumerable<T> other)
		{
			m_setInternal.ExceptWith (other);
		}

		public IEnumerator<T> GetEnumerator ()
		{
			return (IEnumerator<T>)m_setInternal.GetEnumerator ();
		}

		public void IntersectWith (IEnumerable<T> other)
		{
			m_setInternal.IntersectWith (other);
		}

		public bool IsProperSubsetOf (IEnumerable<T> other)
		{
			return m_setInternal.IsProperSubsetOf (other);
		}

		public bool IsProperSupersetOf (IEnumerable<T> other)
		{
			return m_setInternal.IsProperSupersetOf (other);
		}

		public bool IsSubsetOf (IEnumerable<T> other)
		{
			return m_setInternal.IsSubsetOf (other);
		}

		public bool IsSupersetOf (IEnumerable<T> other)
		{
			return m_setInternal.IsSupersetOf (other);
		}

		public bool Overlaps (IEnumerable<T> other)
		{
			return m_setInternal.Overlaps (other);
		}

		public bool Remove (T item)
		{
			return m_setInternal.Remove (item);
		}

		public bool SetEquals (IEnumerable<T> other)
		{
			return m_setInternal.SetEquals (other);
		}

		public void SymmetricExceptWith (IEnumerable<T> other)
		{
			m_setInternal.SymmetricExceptWith (other);
		}

		public void UnionWith (IEnumerable<T> other)
		{
			m_setInternal.UnionWith (other);
		}
		#endregion

		#region ISerialization Callback
		/// <summary>
		/// The list is rebuilt from scratch on every save, so items removed since the last save
		/// drop out; for a set {3, 7} the list ends up with exactly those two items, in the set's
		/// enumeration order.
		/// </summary>
		public void OnBeforeSerialize()
		{
			// An existing list is reused rather than reallocated on each save.
			if (serializedItems != null) {
				serializedItems.Clear ();
			} else {
				serializedItems = new List<T> ();
			}

			foreach (T item in m_setInternal) {
				serializedItems.Add (item);
			}
		}

		/// <summary>
		/// The set is cleared first, as the object may be deserialized in place, and then holds just
		/// the saved list's items. Items go through Add, so duplicate entries in the saved list
		/// collapse to one element in the set.
		/// </summary>
		public void OnAfterDeserialize()
		{
			// When the saved list is null the set keeps whatever it held before.
			if (serializedItems != null) {
				m_setInternal.Clear ();
				foreach(T item in serializedItems)
					Add (item);
			}
		}
		#endregion
    }

    #region Dictionaries

    #region StringDictionary

    [Serializable]
    public sealed class StringKvp : KvpTemplate<string>
    {
        public StringKvp(string key, string value) : base(key, value)
        { }
    }

    [Serializable]
    public class TALDEVANSerializedDictionaryString : TALDEVANSerializedDictionaryTemplate<string, StringKvp>
    {
        /// <summary>
        /// Lets the template build StringKvp pairs, since generic code can't call a constructor
        /// with arguments on KVT.
        /// </summary>
        protected override Func<string, string, StringKvp> KVTConstructor
        {
            get { return (k, v) => new StringKvp(k, v); }
        }
    }

    #endregion /* StringDictionary */

    #region ObjectDictionary

    [Serializable]
    public sealed class ObjectKvp : KvpTemplate<UnityEngine.Object>
    {
        public ObjectKvp(string key, UnityEngine.Object value) : base(key, value)
        { }
    }

    [Serializable]
    public class TALDEVANSerializedDictionary : TALDEVANSerializedDictionaryTemplate<UnityEngine.Object, ObjectKvp>
    {
        protected override Func<string, UnityEngine.Object, ObjectKvp> KVTConstructor
        {
            get { return (k, v) => new ObjectKvp(k, v); }
        }
    }

    #endregion /* ObjectDictionary */

    #region UnityDictionaryTemplate
    [Serializable]
    public abstract class KvpTemplate<T> : UnityNameValuePair<T> 
    {
        /// <summary>
        /// Serialized storage behind Value. Field initializers run before the base constructor, so
        /// this default is set first and then overwritten by the base constructor's Value
        /// assignment.
        /// </summary>
        public T value = default(T);

        public KvpTemplate(string key, T value) : base(key, value)
        { }

        /// <summary>
        /// Redirects the virtual Value to the public field, so the base constructor and callers
        /// read and write the serialized data.
        /// </summary>
        public override T Value { 
            get { return value; }
            set { this.value = value; } 
        }
    }

    [Serializable]
    public abstract class TALDEVANSerializedDictionaryTemplate<T, KVT> : UnityDictionary<T> where KVT : KvpTemplate<T>
    {
        /// <summary>
        /// Serialized list of pairs in insertion order; only SetKeyValuePair checks keys, and
        /// assigning KeyValuePairs copies pairs without any key check.
        /// </summary>
        public List<KVT> entries;

        public TALDEVANSerializedDictionaryTemplate()
        {
            entries = new List<KVT>();
        }

        /// <summary>
        /// Each concrete dictionary returns a lambda that creates its own pair type from a key and
        /// a value.
        /// </summary>
        protected abstract Func<string, T, KVT> KVTConstructor { get; }

        protected override List<UnityKeyValuePair<string, T>> KeyValuePairs
        {
            // Returns a new list holding the same pair objects, so changing a pair's Value through
            // it changes the stored entry, while adding to or removing from the returned list does
            // not.
            get { return entries.ConvertAll(x => (UnityKeyValuePair<string, T>)x); }
            set
            {
                // Assigning null empties the dictionary; otherwise every incoming pair is rebuilt
                // as a fresh KVT, so the caller's pair objects are not kept.
                if (value == null)
                    entries = new List<KVT>();
                else
                    entries = value.ConvertAll(x => KVTConstructor(x.Key, x.Value));
            }
        }

        /// <summary>
        /// Inserts, replaces or removes by key. Keys are matched with string ==, which is ordinal
        /// and case sensitive, and only the first match is touched.
        /// </summary>
        protected override void SetKeyValuePair(string k, T v)
        {
            int ndx = entries.FindIndex(x => x.Key == k);
            if (ndx != -1)
            {
                // With entries [("a", x)], passing ("a", null) removes the pair and ("a", y) swaps
                // in a new pair, but ("b", null) reaches the append below and stores a pair with a
                // null value. T is unconstrained, so this is a plain reference check even for
                // UnityEngine.Object values.
                if (v == null)
                    entries.RemoveAt(ndx);
                else
                    entries[ndx] = KVTConstructor(k, v);
            }
            else
            {
                entries.Add(KVTConstructor(k, v));
            }
        }
    }
    #endregion /* UnityDictionaryTemplate */

    #region UnityDictionary
    /// <summary>
    /// Pair whose Key is kept in the public field name; the base constructor's Key assignment is
    /// routed here by the override.
    /// </summary>
    public class UnityNameValuePair<V> : UnityKeyValuePair<string, V>
    {
        public string name;

        public UnityNameValuePair()
        { }

        public UnityNameValuePair(string key, V value) : base(key, value)
        { }

        public override string Key
        {
            get { return name; }
            set { name = value; }
        }
    }

    /// <summary>
    /// Both constructors assign through the virtual properties, so subclasses that override them
    /// receive the values in their own fields.
    /// </summary>
    public class UnityKeyValuePair<K, V>
    {
        public UnityKeyValuePair()
        {
            Key = default(K);
            Value = default(V);
        }

        public UnityKeyValuePair(K key, V value)
        {
            Key = key;
            Value = value;
        }

        public virtual K Key { get; set; }
        public virtual V Value { get; set; }
    }

    /// <summary>
    /// Fixes the key type to string for the dictionaries in this file.
    /// </summary>
    public abstract class UnityDictionary<V> : UnityDictionary<string, V>
    {  // Most common: string keys with user defined value
        protected UnityDictionary() { }
    }
    #endregion /* UnityDictionary */

    #region DictionaryDictionary

    [Serializable]
    public sealed class DictionaryKvp : KvpTemplate<TALDEVANSerializedDictionary>
    {
        public DictionaryKvp(string key, TALDEVANSerializedDictionary value) : base(key, value)
        { }
    }

    [Serializable]
    public class TALDEVANSerializedDictionaryDictionary : TALDEVANSerializedDictionaryTemplate<TALDEVANSerializedDictionary, DictionaryKvp>
    {
        protected override Func<string, TALDEVANSerializedDictionary, DictionaryKvp> KVTConstructor
        {
            get { return (k, v) => new DictionaryKvp(k, v); }
        }
    }

    #endregion /* DictionaryDictionary */

    #region ListStringDictionary

    [Serializable]
    public sealed class StringListKvp : KvpTemplate<List<string>>
    {
        public StringListKvp(string key, List<string> value) : base(key, value)
        { }
    }

    [Serializable]
    public class TALDEVANSerializedListDictionaryString : TALDEVANSerializedDictionaryTemplate<List<string>, StringListKvp>
    {
        protected override Func<string, List<string>, StringListKvp> KVTConstructor
        {
            get { return (k, v) => new StringListKvp(k, v); }
        }
    }

    #endregion /* ListStringDictionary */

    #region ListDictionary

    [Serializable]
    public sealed class ListKvp : KvpTemplate<List<UnityEngine.Object>>
    {
        public ListKvp(string key, List<UnityEngine.Object> value) : base(key, value)
        { }
    }

    [Serializable]
    public class TALDEVANSerializedListDictionary : TALDEVANSerializedDictionaryTemplate<List<UnityEngine.Object>, ListKvp>
    {
        protected override Func<string, List<UnityEngine.Object>, ListKvp> KVTConstructor
        {
            get { return (k, v) => new ListKvp(k, v); }
        }
    }

    #endregion /* ListDictionary */

    #region ScriptableObjectDictionary

    /// <summary>
    /// Fixes the key type to string, as UnityDictionary&lt;V&gt; does.
    /// </summary>
    public abstract class ScriptableUnityDictionary<V> : ScriptableUnityDictionary<string, V>
    {  // Most common: string keys with user defined value
        protected ScriptableUnityDictionary() { }
    }

    /// <summary>
    /// Written-out counterpart of KvpTemplate for ScriptableObject values; value has no initializer
    /// and is set through the base constructor's call to the Value override.
    /// </summary>
    [Serializable]
    public sealed class ScriptableObjectKvp : UnityNameValuePair<ScriptableObject>
    {
        public ScriptableObject value;
        public ScriptableObjectKvp (string key, ScriptableObject value) : base(key, value) { }
        public override ScriptableObject Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// Same list logic as TALDEVANSerializedDictionaryTemplate, with ScriptableObjectKvp built
    /// directly in place of a constructor delegate.
    /// </summary>
    [Serializable]
    public class TALDEVANSerializedScriptableDictionary : ScriptableUnityDictionary<ScriptableObject>
    {
        public List<ScriptableObjectKvp> entries = new List<ScriptableObjectKvp>();

        protected override List<UnityKeyValuePair<string, ScriptableObject>> KeyValuePairs
        {
            get { return entries.ConvertAll(x => (UnityKeyValuePair<string, ScriptableObject>)x); }
            set 
            {
                if (value == null)
                    entries = new List<ScriptableObjectKvp>();
                else
                    entries = value.ConvertAll(x => new ScriptableObjectKvp(x.Key, x.Value));
            }
        }

        protected override void SetKeyValuePair(string k, ScriptableObject v)
        {
            int ndx = entries.FindIndex(x => x.Key == k);
            if (ndx != -1)
            {
                // v is typed ScriptableObject here, so == uses UnityEngine.Object's operator, and
                // a destroyed object also counts as null and removes the entry.
                if (v == null)
                    entries.RemoveAt(ndx);
                else
                    entries[ndx] = new ScriptableObjectKvp(k, v);
            }
            else
            {
                entries.Add(new ScriptableObjectKvp(k, v));
            }
        }
    }

    #endregion /* ScriptableObjectDictionary */

    #region ScriptableObjectDictionaryDictionary

    [Serializable]
    public sealed class ScriptableDictionaryKvp : UnityNameValuePair<TALDEVANSerializedScriptableDictionary>
    {
        /// <summary>
        /// Holds the nested dictionary; Value reads and writes this field instead of one named
        /// value.
        /// </summary>
        public TALDEVANSerializedScriptableDictionary map;
        public ScriptableDictionaryKvp (string key, TALDEVANSerializedScriptableDictionary value) : base(key, value) { }
        public override TALDEVANSerializedScriptableDictionary Value
        {
            get { return map; }
            set { map = value; }
        }
    }

    /// <summary>
    /// Stores each nested dictionary by reference inside a new pair; the nested dictionary itself
    /// is not copied.
    /// </summary>
    [Serializable]
    public class TALDEVANSerializedScriptableDictionaryDictionary : ScriptableUnityDictionary<TALDEVANSerializedScriptableDictionary>
    {
        public List<ScriptableDictionaryKvp> entries = new List<ScriptableDictionaryKvp>();

        protected override List<UnityKeyValuePair<string, TALDEVANSerializedScriptableDictionary>> KeyValuePairs
        {
            get { return entries.ConvertAll(x => (UnityKeyValuePair<string, TALDEVANSerializedScriptableDictionary>)x); }
            set 
            {
                if (value == null)
                    entries = new List<ScriptableDictionaryKvp>();
                else
                    entries = value.ConvertAll(x => new ScriptableDictionaryKvp(x.Key, x.Value));
            }
        }

        /// <summary>
        /// Same rules as the scriptable dictionary above: a null value removes an existing key, and
        /// for a missing key a pair is appended even when the value is null.
        /// </summary>
        protected override void SetKeyValuePair(string k, TALDEVANSerializedScriptableDictionary v)
        {
            int ndx = entries.FindIndex(x => x.Key == k);
            if (ndx != -1)
            {
                if (v == null)
                    entries.RemoveAt(ndx);
                else
                    entries[ndx] = new ScriptableDictionaryKvp(k, v);
            }
            else
            {
                entries.Add(new ScriptableDictionaryKvp(k, v));
            }
        }
    }

    #endregion /* ScriptableObjectDictionaryDictionary */
    
    #endregion /* Dictionaries */
}
