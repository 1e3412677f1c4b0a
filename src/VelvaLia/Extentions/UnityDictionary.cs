using System.Collections.Generic;
using UnityEngine;

namespace VelvaLia.Extentions
{
    /// <summary>
    /// A dictionary kept as a list of key / value pairs, so Unity can save it. Subclasses hold the list in a
    /// serialized field and decide how a pair is set (a null value removes the key).
    /// </summary>
    public abstract class UnityDictionary<K, V>
    {
        protected UnityDictionary() { }

        protected abstract List<UnityKeyValuePair<K, V>> KeyValuePairs { get; set; }

        protected abstract void SetKeyValuePair(K k, V v);

        public V this[K key]
        {
            get { return UnityDictionaryLookup.Find(KeyValuePairs, key); }
            set { SetKeyValuePair(key, value); }
        }
    }

    /// <summary>
    /// The same dictionary kept in a ScriptableObject asset.
    /// </summary>
    public abstract class ScriptableUnityDictionary<K, V> : ScriptableObject
    {
        protected ScriptableUnityDictionary() { }

        protected abstract List<UnityKeyValuePair<K, V>> KeyValuePairs { get; set; }

        protected abstract void SetKeyValuePair(K k, V v);

        public V this[K key]
        {
            get { return UnityDictionaryLookup.Find(KeyValuePairs, key); }
            set { SetKeyValuePair(key, value); }
        }
    }

    static class UnityDictionaryLookup
    {
        public static V Find<K, V>(List<UnityKeyValuePair<K, V>> pairs, K key)
        {
            UnityKeyValuePair<K, V> pair = pairs.Find(x => Equals(x.Key, key));
            return pair == null ? default(V) : pair.Value;
        }
    }
}
