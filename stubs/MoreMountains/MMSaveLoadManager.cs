// Stand-in for MoreMountains.Tools' MMSaveLoadManager and its save methods (JSON, BSON, AES-encrypted forms).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace MoreMountains.Tools
{
    public enum MMSaveLoadManagerMethods { Json, JsonEncrypted, Binary, BinaryEncrypted }

    public interface IMMSaveLoadManagerMethod
    {
        void Save(object objectToSave, FileStream saveFile);
        object Load(Type objectType, FileStream saveFile);
    }

    public static class MMSaveLoadManager
    {
        /// <summary>The method used by Save and Load; Binary until something sets it.</summary>
        public static IMMSaveLoadManagerMethod SaveLoadMethod = new MMSaveLoadManagerMethodBinary();

        static MMSaveLoadManager()
        {
            Player.Resetting += () => SaveLoadMethod = new MMSaveLoadManagerMethodBinary();
        }

        /// <summary>persistentDataPath/folder/ (ending with a separator); the folder is created when missing.</summary>
        public static string DetermineSavePath(string folderName = "default")
        {
            string path = Path.Combine(Application.persistentDataPath, folderName) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Writes the object at exactly DetermineSavePath(folder) + fileName.</summary>
        public static void Save(object saveObject, string fileName, string foldername = "default")
        {
            string path = DetermineSavePath(foldername) + fileName;
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                SaveLoadMethod.Save(saveObject, stream);
        }

        /// <summary>Reads the file back as objectType; null when there is no file.</summary>
        public static object Load(Type objectType, string fileName, string foldername = "default")
        {
            string path = DetermineSavePath(foldername) + fileName;
            if (!File.Exists(path)) return null;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                return SaveLoadMethod.Load(objectType, stream);
        }

        public static void DeleteSave(string fileName, string folderName = "default")
        {
            string path = DetermineSavePath(folderName) + fileName;
            if (File.Exists(path)) File.Delete(path);
        }
    }

    /// <summary>Serializes as Unity does: public and [SerializeField] instance fields, no properties.</summary>
    internal sealed class UnityFieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type type)
        {
            var members = new List<MemberInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        members.Add(f);
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
    }

    /// <summary>Object ↔ bytes as JSON text or as BSON (the value wrapped in {"v": ...}, as a BSON root must be an object).</summary>
    internal static class MMSaveCodec
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static byte[] ToJson(object o)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o, Settings));
        }

        public static object FromJson(byte[] data, Type type)
        {
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(data), type, Settings);
        }

        public static byte[] ToBson(object o)
        {
            var ms = new MemoryStream();
            using (var w = new BsonDataWriter(ms))
            {
                w.WriteStartObject();
                w.WritePropertyName("v");
                JsonSerializer.Create(Settings).Serialize(w, o);
                w.WriteEndObject();
            }
            return ms.ToArray();
        }

        public static object FromBson(byte[] data, Type type)
        {
            using (var r = new BsonDataReader(new MemoryStream(data)))
            {
                r.Read(); // {
                r.Read(); // "v"
                r.Read(); // value
                return JsonSerializer.Create(Settings).Deserialize(r, type);
            }
        }

        public static byte[] ReadAll(Stream s)
        {
            var ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// JSON here comes from Json.NET with Unity-like field rules; the MoreMountains method writes
    /// with Unity's JsonUtility.
    /// </summary>
    public class MMSaveLoadManagerMethodJson : IMMSaveLoadManagerMethod
    {
        public void Save(object objectToSave, FileStream saveFile)
        {
            saveFile.Write(MMSaveCodec.ToJson(objectToSave));
        }

        public object Load(Type objectType, FileStream saveFile)
        {
            return MMSaveCodec.FromJson(MMSaveCodec.ReadAll(saveFile), objectType);
        }
    }

    /// <summary>
    /// Binary here means BSON via Json.NET; the MoreMountains method uses BinaryFormatter, so the
    /// two write different file formats.
    /// </summary>
    public class MMSaveLoadManagerMethodBinary : IMMSaveLoadManagerMethod
    {
        public void Save(object objectToSave, FileStream saveFile)
        {
            saveFile.Write(MMSaveCodec.ToBson(objectToSave));
        }

        public object Load(Type objectType, FileStream saveFile)
        {
            return MMSaveCodec.FromBson(MMSaveCodec.ReadAll(saveFile), objectType);
        }
    }

    /// <summary>AES-CBC with a key and IV derived from Key (PBKDF2-SHA256).</summary>
    public abstract class MMSaveLoadManagerEncrypter
    {
        public string Key = "yourDefaultKey";

        static readonly byte[] Salt = Encoding.UTF8.GetBytes("MMSaveLoadManager");

        Aes Create()
        {
            byte[] kiv = Rfc2898DeriveBytes.Pbkdf2(Key ?? "", Salt, 1000, HashAlgorithmName.SHA256, 48);
            var aes = Aes.Create();
            aes.Key = kiv[..32];
            aes.IV = kiv[32..];
            return aes;
        }

        protected byte[] Encrypt(byte[] data)
        {
            using (var aes = Create()) return aes.EncryptCbc(data, aes.IV);
        }

        protected byte[] Decrypt(byte[] data)
        {
            using (var aes = Create()) return aes.DecryptCbc(data, aes.IV);
        }
    }

    public class MMSaveLoadManagerMethodJsonEncrypted : MMSaveLoadManagerEncrypter, IMMSaveLoadManagerMethod
    {
        public void Save(object objectToSave, FileStream saveFile)
        {
            saveFile.Write(Encrypt(MMSaveCodec.ToJson(objectToSave)));
        }

        public object Load(Type objectType, FileStream saveFile)
        {
            return MMSaveCodec.FromJson(Decrypt(MMSaveCodec.ReadAll(saveFile)), objectType);
        }
    }

    public class MMSaveLoadManagerMethodBinaryEncrypted : MMSaveLoadManagerEncrypter, IMMSaveLoadManagerMethod
    {
        public void Save(object objectToSave, FileStream saveFile)
        {
            saveFile.Write(Encrypt(MMSaveCodec.ToBson(objectToSave)));
        }

        public object Load(Type objectType, FileStream saveFile)
        {
            return MMSaveCodec.FromBson(Decrypt(MMSaveCodec.ReadAll(saveFile)), objectType);
        }
    }
}
