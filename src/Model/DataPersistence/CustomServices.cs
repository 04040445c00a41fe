/*
 * Keeps a list of user-defined map services in one encrypted JSON file in the resource directory.
 * Every public operation on CustomServicesSaver first reads the whole file through
 * ReadAllServicesSaveData, then changes the list in memory and writes it all back through
 * writeFile, so each change is a full rewrite. Records are matched by PersistentKey, which wraps
 * the service Name, so the name acts as the record's identity. Failures come back as false or as
 * an invalid key, not as exceptions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using System.Windows;

namespace BelbeRio.Model.DataPersistence
{
    /// <summary>
    /// One stored service; Json.NET fills the getter-only fields through the constructor, whose
    /// parameter names match the property names, and fills the optional ones through their setters.
    /// </summary>
    public class CustomServicesSaveData
    {
        /// <summary>
        /// Name also becomes the record key through DataSaveKey, which is rebuilt on every read and
        /// left out of the JSON, so renaming a record changes its key.
        /// </summary>
        public CustomServicesSaveData(string name, string url, string servicesType, string version)
        {
            Name = name;
            Url = url;
            ServicesType = servicesType;
            Version = version;
        }
        //Key
        [JsonIgnore]
        public PersistentKey DataSaveKey { get { return new PersistentKey(Name); } }
        
        //必须字段
        public String Name { get; }
        public String Url { get; }
        public String ServicesType { get; }
        public String Version { get; }

        //可选字段
        public String Key { get; set; }
        public String UserName { get; set; }
        public String Password { get; set; }
    }

    /// <summary>
    /// Identity of a saved record; a fresh instance is built on every lookup, so comparisons must
    /// go through Equals on KeyId and never by reference.
    /// </summary>
    public class PersistentKey
    {
        public PersistentKey(string name)
        {
            KeyId = name;
        }
        public string KeyId { get; set; }
        /// <summary>
        /// Keys with a zero-length KeyId, as built by InValidSaveKey, report false; a null KeyId
        /// throws instead.
        /// </summary>
        public bool IsValid()
        {
            return this.KeyId.Length > 0;
        }

        /// <summary>
        /// Compares KeyId with case-sensitive string equality; a null argument throws. This
        /// overloads object.Equals rather than overriding it.
        /// </summary>
        public bool Equals(PersistentKey other)
        {
            return this.KeyId == other.KeyId;
        }

        public static PersistentKey InValidSaveKey()
        {
            return new PersistentKey("");
        }
    }

    public class CustomServicesSaver
    {
        static private double SaveVersionNumber = 1.0;
        static String jsonFileName = "CustomServices.txt";
        static private String getFilePath()
        {
            return ResourceFilePath.GetResourceFilePath() + jsonFileName;
        }

        /// <summary>
        /// Serializes the whole list and replaces the file; any exception from serializing,
        /// encrypting or writing becomes false.
        /// </summary>
        static bool writeFile(IList<CustomServicesSaveData> saveDataList)
        {
            try
            {
                string jsonStr = JsonConvert.SerializeObject(saveDataList);
                EncryptConfig.encryptAndSaveToFile(jsonStr, getFilePath());
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends without looking for an entry with the same name, so two records can share a key.
        /// An invalid key is returned when the read or the write fails.
        /// </summary>
        static public PersistentKey Save(CustomServicesSaveData servicesSaveData)
        {
            if (false == ReadAllServicesSaveData(out IList<CustomServicesSaveData> savedServicesList))
            {
                return PersistentKey.InValidSaveKey();
            }
            savedServicesList.Add(servicesSaveData);
            if (false == writeFile(savedServicesList))
            {
                return PersistentKey.InValidSaveKey();//保存失败
            }
            return servicesSaveData.DataSaveKey;
        }

        /// <summary>
        /// Replaces every entry whose key matches, then points the caller's key at the new data's
        /// name even when nothing matched; in that case the file is rewritten unchanged. Example:
        /// key "A" with data named "B" turns the "A" record into "B" and leaves persistentKey
        /// holding "B".
        /// </summary>
        static public bool Modify(ref PersistentKey persistentKey,CustomServicesSaveData saveData)
        {
            if (false == ReadAllServicesSaveData(out IList<CustomServicesSaveData> savedServicesList))
            {
                return false;
            }
            //更新
            for (int i = 0; i < savedServicesList.Count; i++)
            {
                if(savedServicesList[i].DataSaveKey.Equals(persistentKey))
                {
                    savedServicesList[i] = saveData;
                }
            }
            //修改键值
            persistentKey = saveData.DataSaveKey;
            return writeFile(savedServicesList);
        }

        /// <summary>
        /// Removes only the first entry whose key matches.
        /// </summary>
        static public bool Remove(PersistentKey saveKey)
        {
            if (false == ReadAllServicesSaveData(out IList<CustomServicesSaveData> savedServicesList))
            {
                return false;
            }
            //删除
            CustomServicesSaveData tmp = null;
            foreach (var item in savedServicesList)
            {
                if(item.DataSaveKey.Equals(saveKey))
                {
                    tmp = item;
                    break;
                }
            }
            // When nothing matched, tmp is still null and List.Remove finds nothing, so the file
            // is rewritten unchanged and true is returned.
            savedServicesList.Remove(tmp);
            return writeFile(savedServicesList);
        }

        /// <summary>
        /// Empties the list but keeps the file, which then holds an encrypted empty JSON array.
        /// </summary>
        static public bool RemoveAll()
        {
            if (false == ReadAllServicesSaveData(out IList<CustomServicesSaveData> savedServicesList))
            {
                return false;
            }
            //删除
            savedServicesList.Clear();
            return writeFile(savedServicesList);
        }

        /// <summary>
        /// The loop does not stop at the first hit, so with duplicate names the last matching entry
        /// is returned; false means either a read failure or no match.
        /// </summary>
        static public bool Get(PersistentKey saveKey,out CustomServicesSaveData retSaveData)
        {
            retSaveData = null;
            if (false == ReadAllServicesSaveData(out IList<CustomServicesSaveData> savedServicesList))
            {
                return false;
            }
            //查找
            foreach (var item in savedServicesList)
            {
                if (item.DataSaveKey.Equals(saveKey))
                {
                    retSaveData = item;
                }
            }
            return retSaveData != null;
        } 

        /// <summary>
        /// Single read path for every operation: it creates the file when missing, decrypts it and
        /// parses the JSON. An empty decrypted text parses to null and is replaced by an empty
        /// list; any failure, such as a different key or malformed JSON, gives false with a null
        /// list.
        /// </summary>
        static public bool ReadAllServicesSaveData(out IList<CustomServicesSaveData> savedServicesList)
        {
            
            savedServicesList = null;
            try
            {
                string path = getFilePath();
                if (!File.Exists(path))
                {
                    // Creates the missing file holding an encrypted empty text, which the decrypt
                    // step reads back as no services: an empty file is no valid ciphertext.
                    EncryptConfig.encryptAndSaveToFile("", path);
                }

                string jsonStr = null;

                EncryptConfig.decryptAndReadContent(getFilePath(), ref jsonStr);


                //封装
                savedServicesList = JsonConvert.DeserializeObject<List<CustomServicesSaveData>>(jsonStr);
                if (savedServicesList == null)
                {
                    savedServicesList = new List<CustomServicesSaveData>();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
