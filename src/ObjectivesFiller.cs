/*
 * Fills up to three objective rows of the menu, once at Start, from the ObjectivesManager list of
 * the active mission. Each direct child of this object is a row whose first two children are texts
 * and whose third is a star image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Utilisé par le menu pour afficher les objectifs
/// </summary>
public class ObjectivesFiller : MonoBehaviour {

    [SerializeField] Sprite emptyStar;

    List<Transform> canvasList ; 
    
	// Use this for initialization
	void Start () {
        canvasList = new List<Transform>();
        foreach (Transform child in transform)
        {
            canvasList.Add(child);
        }

        // Needs at least three rows. When activeMission is 0 or its list is missing, rows keep
        // whatever the scene set. The mission number is taken as 1-based: activeMission 2 reads
        // list 1.
        for (int i = 0; i < 3; i++)
        {
            int count = i + 1;
            if (MissionsManager.activeMission != 0 && ObjectivesManager.GetTabObjectives[MissionsManager.activeMission - 1] != null)
            {
                if (ObjectivesManager.GetTabObjectives[MissionsManager.activeMission - 1].Count > i)
                {
                    Objectives obj = ObjectivesManager.GetTabObjectives[MissionsManager.activeMission - 1][i];
                    canvasList[i].GetChild(0).GetComponent<Text>().text = "#" + count + " " + obj.GetName();
                    canvasList[i].GetChild(1).GetComponent<Text>().text = obj.GetActivationWay();
                    // An unearned objective gets the empty star, and an earned one keeps the image
                    // already set in the scene.
                    if (!obj.Activated())
                    {
                        canvasList[i].GetChild(2).GetComponent<Image>().sprite = emptyStar;
                    }
                    continue;
                }
                // Rows past the end of the list are blanked, and their star is made fully
                // transparent.
                canvasList[i].GetChild(0).GetComponent<Text>().text = string.Empty;
                canvasList[i].GetChild(1).GetComponent<Text>().text = string.Empty;
                canvasList[i].GetChild(2).GetComponent<Image>().sprite = null;
                canvasList[i].GetChild(2).GetComponent<Image>().color = new Color(1, 1, 1, 0);
            }

        }
    }
}
