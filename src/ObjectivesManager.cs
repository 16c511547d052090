/*
 * Owns every mission's objective lists in a static array indexed by mission, shared with
 * MissionsManager, ObjectivesFiller and SaveLoadClass. On Awake it builds the default objectives
 * when no save file exists, or otherwise asks SaveLoadClass to load them. It then always writes
 * them back, so the file exists for the next run. MissionsManager builds its missions from these
 * lists, so they must be filled before it reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Initialise tous les objectifs pour chaque mission
/// </summary>
public class ObjectivesManager : MonoBehaviour
{

    protected static List<Objectives>[] tabObjectives = null;
    /// <summary>
    /// Doit retourner un tableau de List<Objectives> composés dans cet ordre de objectifs du tutorial, objectifs du rampage, objectifs du big final
    /// </summary>
    public static List<Objectives>[] GetTabObjectives
    {
        get
        {
            // Lazily creates an array of NBMISSIONS slots whose lists are still null, so callers
            // must check each entry.
            if (tabObjectives == null)
            {
                tabObjectives = new List<Objectives>[MissionsManager.NBMISSIONS];
            }
            return tabObjectives;
        }
        set
        {
            tabObjectives = value;
        }
    }

    private void Awake()
    {
        if(!File.Exists(Application.persistentDataPath+ "/saveObjectives.hbep"))
        {
            // Without a save file, each mission gets an empty list before InitObjectives adds to
            // it.
            tabObjectives = new List<Objectives>[MissionsManager.NBMISSIONS];
            for (int i = 0; i<MissionsManager.NBMISSIONS; i++)
            {
                tabObjectives[i] = new List<Objectives>();
            }

            InitObjectives();
        }
        else
        {
            SaveLoadClass.LoadObjectives();
        }
        // Runs on both branches, so a freshly built or just-loaded set is saved straight away.
        SaveLoadClass.SaveObjectives();
    }

    // Crée les objectifs de chaque mission
    private void InitObjectives()
    {
        /* TUTORIAL */
        tabObjectives[0].Add(new Objectives("First Blood", "Kill your first Robot", ActivationType.Amount, 1, 0));
        // Index 0 is the first mission. Amount objectives pass a threshold and an initial value of
        // 0, while event objectives pass a threshold of 0 and an initial value of -1.
        tabObjectives[0].Add(new Objectives("Magic?", "Teleport yourself", ActivationType.Event, 0, -1));
        tabObjectives[0].Add(new Objectives("Come with me!", "Grab a Robot", ActivationType.Event, 0, -1));

        /* RAMPAGE */
        tabObjectives[1].Add(new Objectives("360 Noscope", "Find the hidden sniper", ActivationType.Event, 0, -1));
        // Index 1 feeds the second mission; Activated needs points above 10 here and above 10000
        // for the next entry.
        tabObjectives[1].Add(new Objectives("Killstreak", "Kill 10 robots", ActivationType.Amount, 10, 0));
        tabObjectives[1].Add(new Objectives("Scorer", "Reach 10,000 points", ActivationType.Amount, 10000, 0));

        /* BIG FINAL */
        tabObjectives[2].Add(new Objectives("BIG BOSS", "Destroy the BIG ROBOT", ActivationType.Event, 0, -1));
        // Index 2 is the third mission, with the same kinds of objectives at higher thresholds.
        tabObjectives[2].Add(new Objectives("Killstreak", "Kill 25 robots", ActivationType.Amount, 25, 0));
        tabObjectives[2].Add(new Objectives("Scorer", "Reach 50,000 points", ActivationType.Amount, 50000, 0));

    }

}
