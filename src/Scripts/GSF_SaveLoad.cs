/*
 * Reads and writes SaveData.Instance as JSON in SaveData.json under the persistent data path, and
 * loading with no file present starts a new default save.
 */
using System.IO;
using UnityEngine;

public static class GSF_SaveLoad
{
    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveData.json"); }
    }

    public static void SaveProgress()
    {
        File.WriteAllText(SavePath, JsonUtility.ToJson(SaveData.Instance));
    }

    public static void LoadProgress()
    {
        if (File.Exists(SavePath))
            SaveData.Instance = JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath));
        else
            SaveData.Instance = new SaveData();
    }
}
