using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveManager
{
}

/// <summary>
/// Saves and loads each part of the game state as its own binary file in the persistent data
/// folder.
/// </summary>
public static class SaveLoadClass
{

    /// <summary>
    /// Only lets the save files bring back the game's own types and plain collections.
    /// </summary>
    sealed class SaveBinder : SerializationBinder
    {
        /// <summary>
        /// Any type outside the allowed set stops loading with a SerializationException instead of
        /// creating the object.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (type == null || !IsAllowed(type))
                throw new SerializationException("Unexpected type in save file: " + typeName);

            return type;
        }

        static bool IsAllowed(Type type)
        {
            // Arrays and generic types are allowed only if their element and argument types are
            // allowed too.
            if (type.IsArray)
                return IsAllowed(type.GetElementType());

            if (type.IsGenericType)
            {
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsAllowed(arg))
                        return false;
                }
            }

            // Delegates are refused even when they are defined in the game's own assembly.
            if (typeof(Delegate).IsAssignableFrom(type))
                return false;

            if (type.Assembly == typeof(SaveLoadClass).Assembly)
                return true;

            // From the core library only the System and System.Collections.Generic namespaces are
            // accepted, minus the two holder types.
            return type.Assembly == typeof(object).Assembly
                && (type.Namespace == "System" || type.Namespace == "System.Collections.Generic")
                && type.FullName != "System.DelegateSerializationHolder"
                && type.FullName != "System.UnitySerializationHolder";
        }
    }

    #region StatsData

    /// <summary>
    /// This will save stats in a file. This will replace the statistics already in the file 
    /// with the values in StatisticsManager.
    /// </summary>
    public static void SaveStatistics ()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create overwrites any earlier save, so it holds only the latest state.
        using FileStream file = File.Create(Application.persistentDataPath + "/saveStatistics.hbep");
        bf.Serialize(file, StatisticsManager.GetStats);
        file.Close();
    }

    /// <summary>
    /// Load the statistics from a file to the StatisticsManager
    /// </summary>
    public static void LoadStatistics ()
    {
		if (File.Exists (Application.persistentDataPath + "/saveStatistics.hbep")) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new SaveBinder ();
			using FileStream file = File.Open (Application.persistentDataPath + "/saveStatistics.hbep", FileMode.Open);//open file
			// A file with a different root type makes the cast throw.
			StatisticsManager.GetStats = (Statistics)bf.Deserialize (file);//take class of file , cast into the right class , and apply into the StatisticsManager
			file.Close ();//close file
		}
	}

	/// <summary>
	/// Deletes all the statistics in the file.
	/// </summary>
	public static void DeleteStatistics ()
	{
		File.Delete (Application.persistentDataPath + "/saveStatistics.hbep");
	}

	#endregion



	#region SettingsData

	/// <summary>
	/// This will save settings in a file. This will replace the settings already in the file 
	/// with the values in SettingsManager.
	/// </summary>
	public static void SaveSettings ()
    {
        BinaryFormatter bf = new BinaryFormatter();
        using FileStream file = File.Create(Application.persistentDataPath + "/saveSettings.hbep");
        bf.Serialize(file, SettingsManager.GetSettings);
        file.Close();
    }

    /// <summary>
    /// Load the Settings from a file to the SettingsManager
    /// </summary>
    public static void LoadSettings ()
    {
		if (File.Exists (Application.persistentDataPath + "/saveSettings.hbep")) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new SaveBinder ();
			using FileStream file = File.Open (Application.persistentDataPath + "/saveSettings.hbep", FileMode.Open);//open file
			SettingsManager.GetSettings = (Settings)bf.Deserialize (file);//take class of file , cast into the right class , and apply into the SettingsManager
			file.Close ();//close file
		}
	}

	/// <summary>
	/// Deletes all the Settings in the file.
	/// </summary>
	public static void DeleteSettings ()
	{
		File.Delete (Application.persistentDataPath + "/saveSettings.hbep");
	}

	#endregion

    #region ObjectivesData

    /// <summary>
    /// This will save Objectives in a file. This will replace the Objectives already in the file 
    /// with the values in ObjectivesManager.
    /// </summary>
    public static void SaveObjectives ()
    {
        BinaryFormatter bf = new BinaryFormatter();
        using FileStream file = File.Create(Application.persistentDataPath + "/saveObjectives.hbep");
        bf.Serialize(file, ObjectivesManager.GetTabObjectives);
        file.Close();
    }

    /// <summary>
    /// Load the Objectives from a file to the ObjectivesManager
    /// </summary>
    public static void LoadObjectives ()
    {
		if (File.Exists (Application.persistentDataPath + "/saveObjectives.hbep")) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new SaveBinder ();
			using FileStream file = File.Open (Application.persistentDataPath + "/saveObjectives.hbep", FileMode.Open);//open file
			// The objectives are saved as an array of lists, so the cast has to match that exact
			// shape.
			ObjectivesManager.GetTabObjectives = (List<Objectives>[])bf.Deserialize (file);//take class of file , cast into the right class , and apply into the ObjectivesManager
			file.Close ();//close file
		}
	}

	public static void DeleteObjectives ()
	{
		File.Delete (Application.persistentDataPath + "/saveObjectives.hbep");
	}

	#endregion

	#region WeaponsData

	public static void SaveWeapons ()
	{
		BinaryFormatter bf = new BinaryFormatter ();
		using FileStream file = File.Create (Application.persistentDataPath + "/saveWeapons.hbep");
		bf.Serialize (file, WeaponsManager.GetWeaponsOnBelt);
		file.Close ();
	}


	public static void LoadWeapons ()
	{
		if (File.Exists (Application.persistentDataPath + "/saveWeapons.hbep")) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new SaveBinder ();
			using FileStream file = File.Open (Application.persistentDataPath + "/saveWeapons.hbep", FileMode.Open);//open file
			WeaponsManager.GetWeaponsOnBelt = (WeaponsToSave)bf.Deserialize (file);//take class of file , cast into the right class , and apply into the WeaponsManager
			file.Close ();//close file
		}
	}


	#endregion

	public static void DeleteWeapons ()
	{
		File.Delete (Application.persistentDataPath + "/saveWeapons.hbep");
	}
}
