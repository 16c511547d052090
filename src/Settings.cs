using UnityEngine;
using System.IO;

/// <summary>
/// Contain all the Settings information.
/// </summary>
/// 
[System.Serializable]
public class Settings
{
    // Put all the value you want to save for the settings in that class.

}

/// <summary>
/// Gives a single shared Settings, loaded from disk at Awake or created empty if there is no save
/// file.
/// </summary>
public class SettingsManager : MonoBehaviour
{


    // Contain all the settings
    protected static Settings settings = null;
    /// <summary>
    /// Never returns null; a fresh Settings is made on first access.
    /// </summary>
    public static Settings GetSettings
    {
        get
        {
            if (settings == null)
                settings = new Settings();

            return settings;
        }

        set
        {
            settings = value;
        }
    }

    void Awake()
    {
        //Load Settings from file (or create them if file is not created)
        if (!File.Exists(Application.persistentDataPath + "/saveSettings.hbep"))
        {
            //It means that file doesn't exist so create one
            settings = new Settings();
        }
        else
        {
            //This means that the file exist so load it.
            SaveLoadClass.LoadSettings();
        }
    }
}
