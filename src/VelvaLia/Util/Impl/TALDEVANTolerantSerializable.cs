/*
 * Holds named properties in a dictionary, which is the only state that gets serialized, alongside
 * per-property validator and fixer callbacks that come back empty after deserialization.
 * Subclasses register validators and fixers by property name. FixInvalidAll runs each validator in
 * registration order and calls the fixer stored under the same key when that validator fails. Trim
 * drops any property whose key is not in an expected list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;

namespace VelvaLia.Util.Impl
{
	[Serializable]
	public class TALDEVANTolerantSerializable : ISerializable
	{
		protected Dictionary<string, object> properties;
		protected OrderedDictionary validators;
		protected OrderedDictionary fixers;

		public TALDEVANTolerantSerializable ()
		{
			properties = new Dictionary<string, object> ();
			validators = new OrderedDictionary ();
			fixers = new OrderedDictionary ();
		}

		protected TALDEVANTolerantSerializable (SerializationInfo info, StreamingContext context)
		{
			// Reads only the "properties" entry and ignores any other stored names; if that entry
			// is absent, the dictionary is left empty.
			foreach (var entry in info) {
				switch (entry.Name) {
				case "properties":
					properties = (Dictionary<string, object>)info.GetValue ("properties", typeof(Dictionary<string, object>));
					break;
				default:
					break;
				}
			}

			if (properties == null) {
				properties = new Dictionary<string, object> ();
			}

			// those are none-serializable
			validators = new OrderedDictionary ();
			fixers = new OrderedDictionary ();
		}

		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue ("properties", properties);
		}

		protected void AddValidator (string property, Func<bool> func)
		{
			this.validators [property] = func;
		}

		protected void RemoveValidator (string property)
		{
			this.validators.Remove (property);
		}

		protected void AddFixer (string property, Action func)
		{
			this.fixers [property] = func;
		}

		protected void RemoveFixer (string property)
		{
			this.fixers.Remove (property);
		}

		public void Trim (List<string> expectedKeys)
		{
			// The keys are copied first because removing entries from a Dictionary while
			// enumerating its Keys throws.
			foreach (string k in this.properties.Keys.ToList ()) {
				if (!expectedKeys.Contains (k)) {
					this.properties.Remove (k);
				}
			}
		}

		protected virtual bool ValidateAll ()
		{
			// All stops at the first validator that returns false, and it returns true when no
			// validators are registered.
			return this.validators.Values.Cast<Func<bool>> ().All ((func) => {
				return func ();
			});
		}

		protected virtual void FixInvalidAll ()
		{
			foreach (var entry in this.validators) {
				if (!((Func<bool>)((DictionaryEntry)entry).Value) ()) {
					((Action)this.fixers [((DictionaryEntry)entry).Key]) ();
				}
			}
		}
	}
}
