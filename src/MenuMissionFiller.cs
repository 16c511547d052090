using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Utilisé par le menu pour afficher les missions
/// </summary>
public class MenuMissionFiller : MonoBehaviour {

    List<Transform> missionList;
	
	// Use this for initialization
	void Start ()  // Load from PCButtonsScript.ChooseMissions()
    {
        missionList = new List<Transform>();

        missionList.Add(transform.GetChild(0));
        missionList.Add(transform.GetChild(1));
        missionList.Add(transform.GetChild(2));

        int i = 0;
        foreach(Transform missionCanvas in missionList)
        {
            // A space is appended after each title.
            missionCanvas.GetChild(0).GetComponent<Text>().text = MissionsManager.mission[i].GetTitle()+" ";
            ++i;
        }
    }
}
