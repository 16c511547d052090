// The tests' host: the score server stand-in on a free loopback port (API_URI points at it before
// any test runs), a fresh save folder, and the engine's part done as examples/Play does it.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    public const float Dt = 1f / 60f;
    static WebApplication server;
    static string url;
    static readonly HttpClient http = new HttpClient();

    [ModuleInitializer]
    internal static void Init()
    {
        string save = Directory.CreateTempSubdirectory("game-tests").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", save);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Environment.SetEnvironmentVariable("API_URI", url);
        StartServer();
    }

    public static void StartServer()
    {
        server = ScoreServer.Build(new[] { "--urls", url });
        server.StartAsync().Wait();
    }

    public static void StopServer() => server.DisposeAsync().AsTask().Wait();

    /// <summary>Posts a score straight to the server, as another player's game would.</summary>
    public static void PostScore(string id, string name, int mission, int points)
    {
        string missionId = (string)System.Text.Json.Nodes.JsonNode.Parse(http.GetStringAsync(url + "/missions").Result)["missions"][mission - 1]["_id"];
        string body = $"{{\"oculus_id\":\"{id}\",\"oculus_name\":\"{name}\",\"mission\":\"{missionId}\",\"points\":{points},\"hash\":\"h\"}}";
        http.PostAsync(url + "/score", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
    }

    public static void SignIn(string id, string name)
    {
        Environment.SetEnvironmentVariable("OCULUS_ID", id);
        Environment.SetEnvironmentVariable("OCULUS_NAME", name);
    }

    /// <summary>Empties the scenes, the save folder and the game's static state, then loads a scene.</summary>
    public static void Load(string scene, int mission = 0)
    {
        Reset(mission);
        Open(scene);
    }

    public static void Reset(int mission = 0)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        foreach (string f in Directory.GetFiles(Application.persistentDataPath)) File.Delete(f);
        GlobalController.OculusId = "0";
        GlobalController.OculusName = string.Empty;
        GlobalController.ResetScore();
        MissionsManager.activeMission = mission;
        WeaponsManager.notLoaded = true;
        WeaponsManager.GetWeaponsOnBelt = null;
        ObjectivesManager.GetTabObjectives = null;
        Scenes.Install(Application.persistentDataPath);
    }

    /// <summary>Loads a scene as the engine would (Monde1 with its background) and runs its first frame.</summary>
    public static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        if (scene == "Monde1") SceneManager.LoadScene("Monde1_Background", LoadSceneMode.Additive);
        Engine.Frame(Dt);
        Engine.Frame(Dt);
    }

    /// <summary>Runs frames until the condition holds or the seconds have passed.</summary>
    public static bool Run(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += Dt)
        {
            Engine.Frame(Dt);
            if (done()) return true;
        }
        return done();
    }

    public static void Wait(float seconds) => Run(() => false, seconds);

    /// <summary>Runs frames in real time until the condition holds, for answers that come over HTTP.</summary>
    public static bool Answered(Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 15)
        {
            Engine.Frame(Dt);
            System.Threading.Thread.Sleep((int)(Dt * 1000));
        }
        return done();
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Holds a hand's trigger for one frame.</summary>
    public static void Pull(OVRInput.HandState hand)
    {
        hand.IndexTrigger = 1;
        Engine.Frame(Dt);
        hand.IndexTrigger = 0;
        Engine.Frame(Dt);
    }

    /// <summary>Puts a hand on an object and closes the grip until the hand holds something.</summary>
    public static bool Grab(HandsWeapon hand, Transform item)
    {
        hand.transform.position = item.position;
        Wait(0.05f);
        (hand.controller == OVRInput.Controller.LTouch ? OVRInput.LeftHand : OVRInput.RightHand).HandTrigger = 1;
        return Run(() => hand.EquippedWeapon != null, 0.5f);
    }

    public static string Text(Transform t) => t.GetComponent<UnityEngine.UI.Text>().text;
}
