using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// The save. At start it reads the saved SensibleData, if there is one, and hands it to the player
/// data with UpdateLocalData; on UpdateRemoteData (raised when the game quits) it writes the player
/// data, asked through RequestLocalDefaultData. The file is JSON (JsonUtility) in
/// Application.persistentDataPath. Lives on Preloading, kept across loads by DoNotDestroy.
/// </summary>
public class DataManager : MonoBehaviour
{
    #region VARIABLES
    const string SAVE_FILE_NAME = "sensibleData.json";

    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
    }

    /// <summary>
    /// Set once the save is read (or none was found); until then a quit writes nothing, as the player
    /// data does not hold the save yet.
    /// </summary>
    bool loaded;
    #endregion

    #region AREA FUNCTION CONFIGURATION
    void Awake()
    {
        EventManager.instance.AddListener(TopicNames.UpdateRemoteData.ToString(), SaveLocalData);
    }

    /// <summary>
    /// PlayerSensDatas listens to UpdateLocalData from its Start, so the load waits one frame, by
    /// which time every Start of the scene has run.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        LoadLocalData();
        loaded = true;
    }
    #endregion

    #region SAVE
    void LoadLocalData()
    {
        if (!File.Exists(SavePath))
            return;
        SensibleData savedData = JsonUtility.FromJson<SensibleData>(File.ReadAllText(SavePath));
        if (savedData == null)
            return;
        EventManager.instance.Invoke<SensibleData>(TopicNames.UpdateLocalData.ToString(), savedData);
        // A save made after the team builder tutorial starts the recharge timer, as the tutorial's
        // end does (the access time is not saved, so it counts from now).
        if (!savedData.gameState.firstBootTutorial)
        {
            EventManager.instance.Invoke(TopicNames.RegisterDateTimeInitializationRequest.ToString());
            EventManager.instance.Invoke(TopicNames.TimeCoroutineRequest.ToString());
        }
    }

    void SaveLocalData()
    {
        if (!loaded)
            return;
        SensibleData localData = EventManager.instance.InvokeFunc<SensibleData>(TopicNames.RequestLocalDefaultData.ToString());
        if (localData == null)
            return;
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(localData));
    }
    #endregion
}
