/*
 * One entry of the end-game ladder: InitLine places it at a local position, writes the name and
 * points into the Text of child 0 and child 1, then activates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreLine : MonoBehaviour
{
    private string Name;
    private int Points;

    public void InitLine(string Name, int Points, Vector3 Position)
    {
        gameObject.transform.localPosition = Position;
        gameObject.transform.GetChild(0).GetComponent<Text>().text = Name;
        gameObject.transform.GetChild(1).GetComponent<Text>().text = Points.ToString();
        gameObject.SetActive(true);
    }
}
