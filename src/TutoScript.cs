/*
 * Shows tutorial prompts only during the tutorial mission. Each TriggerTuto call fires the
 * TutoTrigger animation and shows the next of six prompts, but only once the current animation
 * state has finished and no transition is running. After the sixth prompt, calls still fire the
 * trigger but leave the last text in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutoScript : MonoBehaviour
{
    [SerializeField]
    private GameObject tutoObject;

    private Animator tutoAnim;
    private Text tutoText;

    private int index;

    List<string> strings;

    // Start is called before the first frame update
    void Start()
    {
        // SetActive(false) does not end Start, so the fields below are still initialised.
        if (MissionsManager.activeMission != (int)Missions.TUTORIAL)
            transform.gameObject.SetActive(false);

        tutoText = tutoObject.GetComponent<Text>();
        tutoAnim = tutoObject.GetComponent<Animator>();
        index = 0;
        strings = new List<string>() {
            "Use the stick to TELEPORT yourself",
            "Turn by moving the stick while teleporting",
            "Grab the WEAPONS on your belt",
            "Grab the KATANA in your back",
            "Reach the CHECKPOINTS",
            "Kill them all"
        };
    }

    public void TriggerTuto() {
        // Skips everything if tutoObject has no Animator.
        if (tutoAnim) {
            if (tutoAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f && !tutoAnim.IsInTransition(0)) {
                tutoAnim.SetTrigger("TutoTrigger");
                if (index < strings.Count)
                    tutoText.text = strings[index];
                index++;
            }
        }
    }

    public void Disconnect()
    {
        tutoObject.SetActive(false);
    }
}
