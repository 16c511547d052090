/*
 * Builds the end-of-game screen. Start instantiates the UI prefab, finds the score and ladder
 * panels by child index and fills in accuracy and score from GlobalController. One second later it
 * posts the score through APIClient. On success the returned scores become ranked lines under the
 * ladder panel; on failure the ladder's placeholder text shows an error. The static setters all go
 * through Instance, so they only work once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class EndGameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, not Awake, so calling any static method here before this component's
    /// Start dereferences null.
    /// </summary>
    public static EndGameController Instance = null;

    [SerializeField] private GameObject EndGameUIPrefab;
    [SerializeField] private GameObject ScoreLinePrefab;

    private GameObject EndGameUIObject;
    private GameObject ScorePanel;
    private GameObject LadderPanel;

    void Start()
    {
        Instance = this;

        EndGameUIObject = GameObject.Instantiate(EndGameUIPrefab);
        // Child indices follow the prefab layout: child 3's first child holds the score texts and
        // child 2's first child holds the ladder.
        ScorePanel = EndGameUIObject.transform.GetChild(3).GetChild(0).gameObject; //Score
        LadderPanel = EndGameUIObject.transform.GetChild(2).GetChild(0).gameObject; //Ladder


        // With no shots fired, accuracy shows 100% instead of dividing by zero; 20 shots with 5
        // missed gives 15/20 = 0.75, shown as 75%.
        if (GlobalController.Shots == 0)
            SetAccuracy(1);
        else
            SetAccuracy(((float)GlobalController.Shots - GlobalController.MissedShots) / GlobalController.Shots);
        SetBaseScore(GlobalController.Score);

        // Invoke finds the method by its name string, so renaming SendScore stops the post without
        // any compile error.
        Invoke("SendScore", 1.0f);
    }

    public void SendScore()
    {
        APIClient.PostScore(MissionsManager.activeMission, GlobalController.Score, (scores, Rank) => {
            SetScoreLines(scores, Rank);
        }, (error) => {
            Debug.Log(error);
            // Child 1 of the ladder panel is the placeholder text that SetScoreLines destroys on
            // success.
            LadderPanel.transform.GetChild(1).GetComponent<Text>().text = "An error occured while sending your score.";
        });
    }

    /// <summary>
    /// Rank is the rank of the first entry, and ties are detected only between neighbours, so equal
    /// points must be adjacent; with Rank 4 and points 100, 100, 90 the lines read 4, 4, 6.
    /// </summary>
    public static void SetScoreLines(List<APIScore> scores, int Rank)
    {
        Destroy(Instance.LadderPanel.transform.GetChild(1).gameObject);

        int i = 0;
        int realRank = Rank;
        int egalRank = 0;
        int precPoints = -1;

        foreach(APIScore score in scores) {

            if (precPoints != -1) {
                if(score.Points != precPoints) {
                    // Skips past all tied entries: after two equal scores egalRank is 1, so the
                    // next distinct score moves the rank up by 2.
                    realRank += (1 + egalRank);
                    egalRank = 0;
                }
                else {
                    egalRank += 1;
                }
            }
            precPoints = score.Points;

            GameObject ScoreLine = GameObject.Instantiate(Instance.ScoreLinePrefab, Instance.LadderPanel.transform);
            // Lines stack downward in the panel's local space at y = 0.8, -4.2, -9.2 and so on.
            ScoreLine.GetComponent<ScoreLine>().InitLine(realRank.ToString() + ") " + score.PlayerName, score.Points, new Vector3(0, (0.8f - (5 * i)), 0));
            ++i;
        }
    }

    public static void SetBaseScore(int _score)
    {
        Instance.ScorePanel.transform.GetChild(2).GetComponent<Text>().text = "Score: " + _score.ToString();
    }

    public static void SetAccuracy(float _accuracy)
    {
        // The cast truncates rather than rounds, so 0.999 shows as 99%.
        Instance.ScorePanel.transform.GetChild(1).GetComponent<Text>().text = "Accuracy: " + ((int)(_accuracy * 100)).ToString() + "%";
    }

}
