// The start: runs the game's scripts on the stand-ins, doing the engine's part (frames, scenes,
// see Scenes.cs) and the player's (the headset's input). It plays one session: the menu, mission 1,
// the end of the level with the ranking from the score server. What it prints is read from what
// the game's own code has computed.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float Dt = 1f / 60f;

    public static int Main()
    {
        // The score server stand-in on this machine, unless API_URI names another.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("API_URI")))
            Environment.SetEnvironmentVariable("API_URI", "http://127.0.0.1:5080");
        Scenes.Install(Path.Combine(Directory.GetCurrentDirectory(), "save"));
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[scene] {scene.name} loaded");
        SceneManager.LoadScene("Menu");
        Frame();

        // Menu: the right hand's laser on the missions button, then on mission 1's, trigger each time.
        Run(() => GameObject.Find("Missions") == null, 2);
        Run(() => false, 0.5f);
        Console.WriteLine("[menu] " + GameObject.Find("TranslateController").transform.GetChild(0).GetComponent<Text>().text);
        HandsWeapon right = GameObject.Find("RightHandAnchor").GetComponent<HandsWeapon>();
        Click(right, "MissionsButton");
        Console.WriteLine("[menu] missions: " + string.Join(", ",
            Enumerable.Range(1, 3).Select(i => GameObject.Find("Mission" + i).transform.GetChild(0).GetComponent<Text>().text.Trim())));
        Click(right, "Mission1");
        if (!Run(() => SceneManager.GetActiveScene().name == "Monde1", 2)) return Fail("mission 1 did not load");

        // Mission 1: take the pistol from the right side of the belt.
        Run(() => false, 0.2f);
        Scenes.Rig rig = Scenes.MissionRig;
        right = rig.Right;
        Console.WriteLine($"[mission] mission {MissionsManager.activeMission}, player at {rig.Root.transform.position}");
        Transform pistol = GameObject.Find("RackRight").transform.GetChild(0);
        right.transform.position = pistol.position;
        Run(() => false, 0.1f);
        OVRInput.RightHand.HandTrigger = 1;
        if (!Run(() => right.EquippedWeapon != null, 1)) return Fail("the pistol was not taken");
        Console.WriteLine($"[hand] right hand took {right.EquippedWeapon.name}");
        right.transform.localPosition = new Vector3(0.25f, 1.3f, 0.4f);
        Run(() => false, 1);

        // Walk to each checkpoint, shooting the robots of each wave first.
        string current = CurrentCheckpoint();
        int robots = 0;
        float timeout = 120;
        while ((current != null || robots > 0 || UnityEngine.Object.FindObjectsOfType<StateMachineAI>().Length > 0) && (timeout -= Dt) > 0)
        {
            if (Dead()) return Fail("the player died");
            StateMachineAI[] alive = UnityEngine.Object.FindObjectsOfType<StateMachineAI>();
            if (alive.Length > robots) Console.WriteLine($"[wave] {alive.Length - robots} robot(s) appeared");
            if (alive.Length < robots) Console.WriteLine($"[kill] robot killed, score {GlobalController.Score}");
            robots = alive.Length;
            if (alive.Length > 0) Shoot(right, alive[0]);
            else if (current != null) Walk(rig.Root.transform, GameObject.Find(current).transform.position);
            string next = CurrentCheckpoint();
            if (next != current) Console.WriteLine($"[checkpoint] reached {current}" + (next == null ? ", the last one" : $", next is {next}"));
            current = next;
        }
        Console.WriteLine($"[mission] shots {GlobalController.Shots}, missed {GlobalController.MissedShots}, score {GlobalController.Score}");

        // End of the level: accuracy and score, then the ranking that the server sent back.
        if (!Run(() => SceneManager.GetActiveScene().name == "Monde1_EndLevel", 15)) return Fail("the level did not end");
        Run(() => false, 0.1f);
        Transform ui = GameObject.Find("EndGameUI(Clone)").transform;
        Transform scorePanel = ui.GetChild(3).GetChild(0), ladder = ui.GetChild(2).GetChild(0);
        Console.WriteLine($"[end] {scorePanel.GetChild(1).GetComponent<Text>().text}, {scorePanel.GetChild(2).GetComponent<Text>().text}");
        Run(() => UnityEngine.Object.FindObjectsOfType<ScoreLine>().Length > 0 || ladder.GetChild(1).GetComponent<Text>().text.StartsWith("An error"), 10);
        ScoreLine[] lines = UnityEngine.Object.FindObjectsOfType<ScoreLine>();
        if (lines.Length == 0) return Fail(ladder.GetChild(1).GetComponent<Text>().text);
        Console.WriteLine("[ranking]");
        foreach (ScoreLine line in lines)
            Console.WriteLine($"  {line.transform.GetChild(0).GetComponent<Text>().text,-24} {line.transform.GetChild(1).GetComponent<Text>().text}");
        return 0;
    }

    static int Fail(string why)
    {
        Console.WriteLine("[failed] " + why);
        return 1;
    }

    /// <summary>Runs frames until the condition holds or the seconds have passed.</summary>
    static bool Run(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += Dt)
        {
            Frame();
            if (done()) return true;
        }
        return done();
    }

    /// <summary>One frame, in real time as the engine runs them (the score server answers in real time).</summary>
    static void Frame()
    {
        Engine.Frame(Dt);
        System.Threading.Thread.Sleep((int)(Dt * 1000));
    }

    /// <summary>Points the hand's laser at a menu button and pulls the trigger.</summary>
    static void Click(HandsWeapon hand, string button)
    {
        hand.transform.rotation = Quaternion.LookRotation(GameObject.Find(button).transform.position - hand.transform.position);
        Run(() => false, 0.1f);
        OVRInput.RightHand.IndexTrigger = 1;
        Frame();
        OVRInput.RightHand.IndexTrigger = 0;
        Run(() => false, 0.1f);
    }

    /// <summary>Aims the held weapon at the robot's torso and pulls the trigger once.</summary>
    static void Shoot(HandsWeapon hand, StateMachineAI robot)
    {
        Transform torso = robot.transform.Find("Torso") ?? robot.transform;
        hand.transform.rotation = Quaternion.LookRotation(torso.position - hand.transform.position);
        Run(() => false, 0.25f);
        OVRInput.RightHand.IndexTrigger = 1;
        Frame();
        OVRInput.RightHand.IndexTrigger = 0;
        Frame();
    }

    static void Walk(Transform player, Vector3 to)
    {
        Vector3 d = to - player.position;
        d.y = 0;
        player.position += d.normalized * Mathf.Min(2f * Dt, d.magnitude);
        Frame();
    }

    /// <summary>The checkpoint that the game shows as the current one (drawn opaque white), if any.</summary>
    static string CurrentCheckpoint() =>
        UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name.StartsWith("Checkpoint") && r.sharedMaterial.color == Color.white)
            .Select(r => r.name).FirstOrDefault();

    static bool Dead() => UnityEngine.Object.FindObjectOfType<DetectBulletCollide>().triggerDeath;
}
