/*
 * Places the player at a spawn point chosen from the active mission and passes that mission on to
 * CheckpointPath. In the tutorial mission, Update fires a series of tutorial triggers on a timer
 * and then disables its own GameObject.
 */
using UnityEngine;

public class IngameController : MonoBehaviour
{
    [SerializeField] TutoScript tt;
    GameObject player;
    float timer;
    float timerMax;
    int index;
    void Start()
    {
        player = GameObject.Find("OVRPlayer&Racks(NEW)");

        // Only missions 1, 2 and 3 move the player; any other value leaves the player where the
        // scene placed it.
        if (MissionsManager.activeMission == 1)
        {
            player.transform.position = new Vector3(36, 19.5f, -59);
        }
        else if (MissionsManager.activeMission == 2)
        {
            player.transform.position = new Vector3(65.8f, 6.5f, -48);
        }
        else if (MissionsManager.activeMission == 3)
        {
            player.transform.position = new Vector3(51.3f, 35, 15.7f);
        }

        CheckpointPath.ChooseMission(MissionsManager.activeMission);

        index = 0;
        timerMax = 5;
        timer = 3;
    }

    // Update is called once per frame
    void Update()
    {

        if (MissionsManager.activeMission == (int)Missions.TUTORIAL)
        {
            // With timer starting at 3 and timerMax at 5, TriggerTuto fires at about 3, 8, 13, 18,
            // 23 and 28 seconds, six times in all.
            if (timer >= 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                tt.TriggerTuto();
                timer = timerMax;
                index += 1;
            }

            if (index > 5)
            {
                // Deactivating the GameObject stops Update, so no further triggers fire after
                // index reaches 6.
                gameObject.SetActive(false);
            }
        }

    }
}
