/*
 * Describes one objective: its name, the text telling the player how to earn it, how it activates,
 * and its progress. Progress comes either from points added through AddPoints or from a single
 * Activate call, and Activated reports whether either has happened.
 */
using UnityEngine;

/// <summary>
/// classe représentant un objectif
/// </summary>
[System.Serializable]
public class Objectives
{
    private string mName;
    private int mPoints;
    private string mActivationWay;
    private ActivationType mactivationType;
    private int mActivationValue;
    private bool mTrigger;
    private int mInitialValue;

    #region Constructor
    // Use of declared Constructor for objectives because of the "Init function"
    public Objectives(string name, string activationWay, ActivationType activationType, int activationValue = 0, int initialValue = -1)
    {
        mName = name;
        mActivationWay = activationWay;
        mActivationValue = activationValue;
        mactivationType = activationType;
        mInitialValue = initialValue;
    }
    #endregion

    public string GetName()
    {
        return mName;
    }

    public void AddPoints(int pointsToAdd)
    {
        mPoints += pointsToAdd;
    }

    public string GetActivationWay()
    {
        return mActivationWay;
    }

    public void Activate()
    {
        mTrigger = true;
    }

    public bool Activated()
    {
        // Points must strictly exceed the activation value: with a value of 10, ten points stay
        // inactive and eleven activate. With a value of 0, one point or the trigger is enough.
        return (mPoints > mActivationValue || mTrigger);
    }

    public int GetInitialValue()
    {
        return mInitialValue;
    }
}
