using System.IO;
using UnityEngine;

public static class SaveJson
{
    /// <summary>
    /// Writes the data as JSON to a file named after the key in the data folder.
    /// </summary>
    public static void Save<T>(T data, string key)
    {
        File.WriteAllText(FilePath(key), JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Returns what was saved under the key, or the given data when nothing was.
    /// </summary>
    public static T Load<T>(T data, string key)
    {
        string path = FilePath(key);
        if (!File.Exists(path))
            return data;
        return JsonUtility.FromJson<T>(File.ReadAllText(path));
    }

    static string FilePath(string key)
    {
        return Path.Combine(Application.persistentDataPath, key + ".json");
    }
}
