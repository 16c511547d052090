using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a title with two copies back to back so there is no gap; needs exactly two children.
/// </summary>
public class MP3Translator : MonoBehaviour
{
    // inspector properties
    [SerializeField]
    private float VitesseTranslate;

    // private variables
    private GameObject Text1;
    private GameObject Text2;

    private RectTransform refTransform1;
    private RectTransform refTransform2;

    // Get Ref component and gameobject and compute size of the current text 
	void Start ()
    {
	    if(transform.childCount > 0)
        {
            Text1 = transform.GetChild(0).gameObject;
            Text2 = transform.GetChild(1).gameObject;
            refTransform1 = Text1.GetComponent<RectTransform>();
            refTransform2 = Text2.GetComponent<RectTransform>();
            UpdateTaille();
        }
    }

    // Update is called once per frame and send the text to the left
    void Update ()
    {
        ToTheLeft();
    }

    void ToTheLeft()
    {
        // Moves along world z by a fixed amount per frame, so the speed depends on frame rate.
        refTransform1.position = new Vector3(refTransform1.position.x, refTransform1.position.y, refTransform1.position.z - VitesseTranslate);
        refTransform2.position = new Vector3(refTransform2.position.x, refTransform2.position.y, refTransform2.position.z - VitesseTranslate);
        
        ResetTransform(Text1);
        ResetTransform(Text2);
    }

    // When a transform changed, replace the text
    void ResetTransform(GameObject _text)
    {
        // Once a copy's right edge passes the left bound it is moved back behind the other copy.
        if (_text.GetComponent<RectTransform>().anchoredPosition.x + (_text.GetComponent<RectTransform>().sizeDelta.x / 10) < 0.5f)
        {
            _text.GetComponent<RectTransform>().position = new Vector3(transform.position.x, transform.position.y, Text1.GetComponent<RectTransform>().sizeDelta.x / 7.5f);
        }
    }

    // compute the size of the current text
    public void UpdateTaille()
    {
        if (Text1)
        {
            RectTransform refRect1 = Text1.GetComponent<RectTransform>();
            RectTransform refRect2 = Text2.GetComponent<RectTransform>();
            // Width tracks character count, e.g. a 30-character title gives width 15.
            refRect1.sizeDelta = new Vector2((Text1.GetComponent<Text>().text.Length / 2), 1);
            refRect2.sizeDelta = refRect1.sizeDelta;
            // The second copy sits right after the first, offset by width / 17.
            refRect2.localPosition = new Vector3(refRect1.localPosition.x + (refRect1.sizeDelta.x / 17), refRect1.localPosition.y, refRect1.localPosition.z);
        }
    }
}
