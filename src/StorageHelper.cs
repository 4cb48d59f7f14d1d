using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Saves objects as JSON files under persistentDataPath, one file per key. Every field is kept,
/// private ones too (as a binary formatter would keep them), so the A/B group and the remote
/// values held in private fields come back after a restart; properties are not written, and
/// [NonSerialized] fields are skipped.
/// </summary>
public static class StorageHelper
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldsResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        Formatting = Formatting.Indented,
    };

    private static string PathOf(string key)
    {
        return Path.Combine(Application.persistentDataPath, key + ".json");
    }

    /// <summary>The object saved under key, or the type's default when there is none or it cannot be read.</summary>
    public static T LoadData<T>(string key)
    {
        string path = PathOf(key);
        if (!File.Exists(path)) return default(T);
        try
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings);
        }
        catch (Exception ex)
        {
            UILog.LogError("[StorageHelper] LoadData " + key + ": " + ex.Message);
            return default(T);
        }
    }

    public static void SaveData(string key, object data)
    {
        string path = PathOf(key);
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(data, settings));
        }
        catch (Exception ex)
        {
            UILog.LogError("[StorageHelper] SaveData " + key + ": " + ex.Message);
        }
    }

    public static void DeleteData(string key)
    {
        string path = PathOf(key);
        if (File.Exists(path)) File.Delete(path);
    }

    /// <summary>Serializes the instance fields of each class in the hierarchy, not its properties.</summary>
    private class FieldsResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var list = new List<JsonProperty>();
            var names = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !names.Add(f.Name)) continue;
                    JsonProperty p = CreateProperty(f, memberSerialization);
                    p.Readable = true;
                    p.Writable = true;
                    list.Add(p);
                }
            }
            return list;
        }
    }
}
