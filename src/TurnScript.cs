/*
 * Fades a hint in when this object faces roughly opposite the tracking space's forward, and out
 * otherwise. The hint is made of the first two children as Images and the third as Text. A dot
 * product below -0.75 means an angle over about 139 degrees. Each frame moves the colours 10%
 * toward the target, so the fade speed depends on frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnScript : MonoBehaviour
{
    [SerializeField]
    private GameObject trackingSpace;

    private GameObject[] Images;
    private Image[] UIimage;

    private Text jeSuisLeText;

    void Start()
    {
        // Needs at least three children: 0 and 1 carrying an Image and 2 carrying a Text.
        Images = new GameObject[transform.childCount];
        for (int i = 0; i < transform.childCount; ++i) {
            Images[i] = transform.GetChild(i).gameObject;
        }
        
        UIimage = new Image[2];
        for (int i = 0; i < 2; ++i) {
            UIimage[i] = Images[i].GetComponent<Image>();
        }

        jeSuisLeText = Images[2].gameObject.GetComponent<Text>();
    }

    void Update()
    {
        float dot = Vector3.Dot(this.trackingSpace.transform.forward, transform.forward);

        if (dot < -0.75f)
            appearObjects();
        else
            disappearObjects();
    }

    private void appearObjects() {
        jeSuisLeText.color = Color.Lerp(jeSuisLeText.color, new Color(0.9f, 0.9f, 0.9f, 1.0f), 0.1f);

        for(int i = 0; i < UIimage.Length; ++i) {
            UIimage[i].color = Color.Lerp(UIimage[i].color, new Color(0.9f, 0.9f, 0.9f, 1.0f), 0.1f);
        }
    }

    private void disappearObjects() {
        jeSuisLeText.color = Color.Lerp(jeSuisLeText.color, new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.1f);

        for (int i = 0; i < UIimage.Length; ++i) {
            UIimage[i].color = Color.Lerp(UIimage[i].color, new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.1f);

            // The images snap to fully clear once alpha drops under 0.05; the text keeps creeping
            // toward zero.
            if (UIimage[i].color.a < 0.05f) {
                UIimage[i].color = new Color(0, 0, 0, 0);
            }
        }
    }
}
