using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace VelvaLia.Util.Impl
{
    public class TALDEVANDataWriter : MonoBehaviour
    {

        public void ReadData<T>(string filename, out T data)
            where T : new()
        {
            if (File.Exists(Application.persistentDataPath + "/" + filename))
            {
                BinaryFormatter bf = new BinaryFormatter();

                using (FileStream file = File.Open(Application.persistentDataPath + "/" + filename, FileMode.Open))
                {
                    data = (T)bf.Deserialize(file);
                }
            }
            else
            {
                data = default(T) != null ?
                    default(T) : new T();
            }
        }

        public void WriteData<T>(T data, string fileName)
        {
            if (!data.GetType().IsSerializable)
            {
                throw new ArgumentException("Data is not Serializable.");
            }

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
    }
}
