/*
 * Keeps one static Statistics object, created on first access through GetStats if still null.
 * Awake starts fresh when no save file exists under the persistent data path, otherwise loads it
 * through SaveLoadClass, and saves in either case.
 */
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{
    protected static Statistics stats = null;

    public static Statistics GetStats
    {
        get
        {
            if (stats == null)
                stats = new Statistics();
            return stats;
        }
        set
        {
            stats = value;
        }
    }

    void Awake()
    {
        //LOAD statistics
        if (!System.IO.File.Exists(Application.persistentDataPath + "/saveStatistics.hbep"))
            stats = new Statistics();
        else
        {
            SaveLoadClass.LoadStatistics();
        }
        SaveLoadClass.SaveStatistics();
    }
}
