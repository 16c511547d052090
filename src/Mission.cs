/*
 * Holds one mission's display title, its list of objectives and a running kill total that starts
 * at zero and only grows through AddKills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Classe représentant une mission
/// </summary>
public class Mission
{
    private string mTitle;
    private int mMissionKills;

    private List<Objectives> mObjectives = null;

    public Mission(string title, List<Objectives> objectives)
    {
        mTitle = title;
        // Keeps the caller's list reference, so GetObjectives hands back the same list that
        // ObjectivesManager fills.
        mObjectives = objectives;

        mMissionKills = 0;
    }

    public string GetTitle() {return mTitle;}
    public List<Objectives> GetObjectives() {return mObjectives;}

    public void AddKills(int kills)
    {
        mMissionKills += kills;
    }
}
