using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace VelvaLia.Util.Impl
{
    /// <summary>
    /// Saves and loads objects as binary files under persistentDataPath.
    /// </summary>
    public class TALDEVANDataWriter : MonoBehaviour
    {

        public void ReadData<T>(string filename, out T data)
            where T : new()
        {
            // A missing file yields a fresh T. Errors reading a present file are not caught here.
            if (File.Exists(Application.persistentDataPath + "/" + filename))
            {
                BinaryFormatter bf = new BinaryFormatter();
                // The file may name only the types a save of T holds.
                bf.Binder = new SaveBinder(typeof(T));

                using (FileStream file = File.Open(Application.persistentDataPath + "/" + filename, FileMode.Open))
                {
                    data = (T)bf.Deserialize(file);
                }
            }
            else
            {
                // default(T) is non-null only for value types. Reference types get new T().
                data = default(T) != null ?
                    default(T) : new T();
            }
        }

        public void WriteData<T>(T data, string fileName)
        {
            // Checks the runtime type, and throws on null data.
            if (!data.GetType().IsSerializable)
            {
                throw new ArgumentException("Data is not Serializable.");
            }

            // Write errors are only logged, so callers cannot tell that a save failed. File.Create
            // replaces any existing file.
            try
            {
                BinaryFormatter bf = new BinaryFormatter();

                using (FileStream file = File.Create(Application.persistentDataPath + "/" + fileName))
                {
                    bf.Serialize(file, data);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Admits only the types a save holds: the saved type and its fields' types, walked down
        /// through the save's own classes, their kinds and the items of their collections; the core
        /// library's values and strings; and arrays, lists, dictionaries and sets of those, with their
        /// pairs and the library's comparers. Any other type named in the file is refused before it is built.
        /// </summary>
        private sealed class SaveBinder : SerializationBinder
        {
            private static readonly Type[] s_collections = { typeof(List<>), typeof(Dictionary<,>), typeof(HashSet<>), typeof(KeyValuePair<,>) };
            private readonly HashSet<Type> m_held = new HashSet<Type>();

            public SaveBinder(Type saved)
            {
                Hold(saved);
            }

            private void Hold(Type type)
            {
                // An array is held through its element type; Admits unwraps arrays the same way.
                if (type.IsArray)
                {
                    Hold(type.GetElementType());
                    return;
                }

                // A collection's items are held with it.
                if (type.IsGenericType)
                {
                    // Arguments are held before the early return, so a core List<MySave> still
                    // holds MySave.
                    Array.ForEach(type.GetGenericArguments(), Hold);
                }

                // The core library's types are admitted by Admits alone.
                if (type.Assembly == typeof(object).Assembly || !m_held.Add(type))
                {
                    return;
                }

                // Base classes are walked because DeclaredOnly lists only each type's own fields.
                for (Type t = type; t != null && t.Assembly != typeof(object).Assembly; t = t.BaseType)
                {
                    m_held.Add(t);
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // NonSerialized fields are never written, so their types need no
                        // admission.
                        if (!field.IsNotSerialized)
                        {
                            Hold(field.FieldType);
                        }
                    }
                }
            }

            private bool Admits(Type type)
            {
                if (type.IsArray)
                {
                    return Admits(type.GetElementType());
                }

                // Held generics pass directly. Others must be a listed collection or a
                // single-argument core comparer, and every argument must pass.
                if (type.IsGenericType && !m_held.Contains(type))
                {
                    Type[] args = type.GetGenericArguments();
                    // Dictionaries and sets store their comparer, such as a core EqualityComparer
                    // subclass for string keys.
                    bool collection = Array.IndexOf(s_collections, type.GetGenericTypeDefinition()) >= 0
                        || (args.Length == 1 && type.Assembly == typeof(object).Assembly && typeof(EqualityComparer<>).MakeGenericType(args).IsAssignableFrom(type));
                    return collection && Array.TrueForAll(args, Admits);
                }

                // The core library's plain values (decimal, DateTime, Guid, its enums) hold no other object.
                return (type.IsValueType && type.Assembly == typeof(object).Assembly) || type == typeof(string) || type == typeof(object)
                    || m_held.Contains(type);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name that does not resolve gives null and is refused below.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                // A kind of a held class, stored in its place, is held with it.
                if (type != null && type.Assembly != typeof(object).Assembly && new List<Type>(m_held).Exists(held => held.IsAssignableFrom(type)))
                {
                    // Holding it also admits the types of its fields.
                    Hold(type);
                }

                if (type == null || !Admits(type))
                {
                    throw new SerializationException("A save may not hold the type " + typeName);
                }

                return type;
            }
        }
    }
}
