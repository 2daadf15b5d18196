// Stand-in for UnityEngine.PlayerPrefs (kept in a JSON file under persistentDataPath) and UnityEngine.JsonUtility (fields of [Serializable] classes, via Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values = new Dictionary<string, object>();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Reload()
        {
            s_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values));
        }

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void SetString(string key, string value) { s_Values[key] = value; Save(); }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }
    }

    public static class JsonUtility
    {
        /// <summary>Unity's rules: public or [SerializeField] fields only, no properties.</summary>
        private sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) list.Add(f);
                    }
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, s_Settings); }
    }
}
