// Drones, combo and score, HUD, end-level buttons, effects, gizmos, small triggers
// and the public data calls.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host;

public class WorldTests
{
    /// <summary>
    /// Shortcut to the mission rig whose hands, head and tracking space the tests move directly.
    /// </summary>
    static Scenes.Rig Rig => Scenes.MissionRig;
    /// <summary>
    /// First mission start position, used as the origin for objects spawned by hand in these tests.
    /// </summary>
    static Vector3 Start => Scenes.MissionStarts[0];

    [Fact]
    public void DronePatrolsShootsInSightAndDiesOnce()
    {
        Load("Monde1", 1);
        GameObject drone = Find("Drone(Clone)");
        // The patrol marker stays in the scene, but its mesh renderer is expected to be switched
        // off while playing.
        Assert.False(Find("DronePoint0").GetComponent<MeshRenderer>().enabled);
        Vector3 from = drone.transform.position;
        Transform propeller = drone.transform.Find("Propeller");
        Quaternion spin = propeller.localRotation;
        // After 2.5 seconds the drone must have moved more than one unit from where it started,
        // and its propeller's local rotation must have changed.
        Wait(2.5f);
        Assert.True(Vector3.Distance(from, drone.transform.position) > 1);
        Assert.False(spin == propeller.localRotation);

        DetectBulletCollide life = Find<DetectBulletCollide>();
        // Rotating forward by 30 degrees about the y axis gives a level direction, and the drone
        // is set 6 units from the head along it, close enough to see the player.
        Vector3 away = Quaternion.Euler(0, 30, 0) * Vector3.forward;
        drone.transform.position = Rig.Head.transform.position + away * 6;
        Assert.True(Run(() => Find<BulletScript>() != null, 2.5f));
        // A dot product above 0.9 means the drone faces back toward the head within about 25.8
        // degrees, since acos(0.9) is roughly 25.8°.
        Assert.True(Vector3.Dot(drone.transform.forward, -away) > 0.9f);
        float health = life.current;
        Assert.True(Run(() => Find<DamagedTriangle>() != null, 2));
        // One hit is expected to remove 10 health, with a tolerance of 1.
        Assert.Equal(health - 10, life.current, 1f);
        // The damage marker has to record the drone's transform as the shooter.
        Assert.Equal(drone.transform, Find<DamagedTriangle>().FromShooter);

        // A weapon is taken from the right rack and the hand is held in front of the body; the 1.5
        // second wait lets it settle before shooting.
        Assert.True(Grab(Rig.Right, Find("RackRight").transform.GetChild(0)));
        Rig.Right.transform.localPosition = new Vector3(0.25f, 1.3f, 0.4f);
        Wait(1.5f);
        int score = GlobalController.Score;
        Vector3 at = drone.transform.position;
        // The position is taken once, and the hand is re-aimed before each of the two shots; each
        // 0.1 second wait lets the new rotation apply before the trigger is pulled.
        for (int i = 0; i < 2; i++)
        {
            Rig.Right.transform.rotation = Quaternion.LookRotation(at - Rig.Right.transform.position);
            Wait(0.1f);
            Pull(OVRInput.RightHand);
        }
        // A killed drone loses its AI, stops being kinematic and is thrown along away with a speed
        // component above 15.
        Assert.False(drone.GetComponent<IA_Drone>().enabled);
        Rigidbody body = drone.GetComponent<Rigidbody>();
        Assert.False(body.isKinematic);
        Assert.True(Vector3.Dot(body.velocity, away) > 15);
        Assert.True(GlobalController.Score > score + 200);
        int afterDeath = GlobalController.Score;
        // Damage dealt to a drone that is already dead must not pay the kill bonus of more than
        // 200 a second time.
        drone.GetComponent<Vie_Drone>().TakeDamage(5);
        Assert.True(GlobalController.Score - afterDeath < 200);
        // The dead drone's object must be destroyed within 5.5 seconds.
        Assert.True(Run(() => !drone, 5.5f));
    }

    [Fact]
    public void ComboScoresHitsAndKillsThenFades()
    {
        Load("Monde1", 1);
        UIMultiplier combo = UIMultiplier.Instance;
        Transform ui = Find("Multiplier").transform;
        // Four kills build the combo first, so only the score from the fifth kill is measured, and
        // it must be 401.
        for (int i = 0; i < 4; i++) combo.updatePlayerKills();
        int before = GlobalController.Score;
        combo.updatePlayerKills();
        Assert.Equal(401, GlobalController.Score - before);
        // One frame lets the UI read the new combo state.
        Engine.Frame(Dt);
        Assert.Equal("2", Text(ui.Find("Count")));
        Assert.Equal(0f, ui.Find("Fill").GetComponent<Image>().fillAmount, 4);
        Assert.True(ui.Find("Background").gameObject.activeSelf);
        // The count holds at 2 through 2.9 seconds and falls to 1 by 3.2 seconds, with the fill
        // then at 0.9.
        Wait(2.9f);
        Assert.Equal("2", Text(ui.Find("Count")));
        Wait(0.3f);
        Assert.Equal("1", Text(ui.Find("Count")));
        Assert.Equal(0.9f, ui.Find("Fill").GetComponent<Image>().fillAmount, 4);
        // Within 15 seconds the background is hidden while the count stays at 1, so the combo
        // never drops below 1.
        Assert.True(Run(() => !ui.Find("Background").gameObject.activeSelf, 15));
        Assert.Equal("1", Text(ui.Find("Count")));

        // A hit on a fresh combo: 1 + 1.1 x 4 x 25.
        Load("Monde1", 1);
        // The absolute value 111 holds only because the score is 0 after the reload.
        UIMultiplier.Instance.updatePlayerShoot(4);
        Assert.Equal(111, GlobalController.Score);
    }

    [Fact]
    public void HudShowsTheTimeTheTurnHintAndTurnsTheIcons()
    {
        Load("Monde1", 1);
        // The clock text is parsed as HH:mm:ss and must be within 2 seconds of local time.
        DateTime shown = DateTime.ParseExact(Text(Find("Hour").transform), "HH:mm:ss", null);
        Assert.True(Math.Abs((DateTime.Now.TimeOfDay - shown.TimeOfDay).TotalSeconds) < 2);

        Image arrow = Find("TurnHint").transform.GetChild(0).GetComponent<Image>();
        Wait(1);
        // The hint arrow is fully transparent while the view faces forward; turning the tracking
        // space 180 degrees makes the arrow and the text under it show.
        Assert.Equal(0f, arrow.color.a);
        Rig.TrackingSpace.transform.localRotation = Quaternion.Euler(0, 180, 0);
        Wait(0.5f);
        Assert.True(arrow.color.a > 0.9f);
        Assert.True(Find("TurnHint").transform.GetChild(2).GetComponent<Text>().color.a > 0.9f);

        Transform icons = Find("PCIcons").transform;
        Quaternion before = icons.rotation;
        // The PC is turned 178 degrees about y from its anchor, so the icons must turn, yet their
        // quaternion x and z stay 0, which means they only rotate about the vertical axis.
        Find("PC").transform.rotation = Quaternion.Euler(0, 178, 0) * Find("IconAnchor").transform.rotation;
        Engine.Frame(Dt);
        Assert.False(before == icons.rotation);
        Assert.Equal(0f, icons.rotation.x, 5);
        Assert.Equal(0f, icons.rotation.z, 5);
    }

    [Fact]
    public void EndLevelButtonsGoBackOrRestart()
    {
        Reset(2);
        // A nonzero score shows that restarting clears it.
        GlobalController.Score = 77;
        Open("Monde1_EndLevel");
        Find("RestartButton").GetComponent<Button>().onClick.Invoke();
        // Two frames let the scene switch complete before it is checked.
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Assert.Equal("Monde1", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find("Sun"));
        Assert.Equal(0, GlobalController.Score);
        // A restart must place the rig at the second mission start, index 1.
        Assert.Equal(Scenes.MissionStarts[1], Rig.Root.transform.position);

        Load("Monde1_EndLevel", 2);
        Find("BackToAppartButton").GetComponent<Button>().onClick.Invoke();
        Engine.Frame(Dt);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Load("Monde1_EndLevel", 2);
        Find("HubButton").GetComponent<Button>().onClick.Invoke();
        Engine.Frame(Dt);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PostEffectRendersTheOutlineMaskAndTheRedDotTakesTheView()
    {
        Load("Monde1", 1);
        Camera mask = Find("PostEffectMainCam").GetComponent<Camera>();
        // The mask camera is disabled, yet its render count rises by one each frame, so it is
        // rendered by call.
        Assert.False(mask.enabled);
        int renders = mask.renders;
        Engine.Frame(Dt);
        Assert.Equal(renders + 1, mask.renders);
        // Only the outlined-objects layer is drawn, in a single channel, on a black clear.
        Assert.Equal(1 << Scenes.OutlinedObjects, mask.cullingMask);
        Assert.Equal(CameraClearFlags.SolidColor, mask.clearFlags);
        Assert.Equal(Color.black, mask.backgroundColor);
        Assert.Equal("DrawSimple", mask.replacementShader.name);
        Assert.Equal(RenderTextureFormat.R8, mask.targetTexture.format);
        Assert.Equal(1280, mask.targetTexture.width);
        // A negative y scale in the projection flips the mask vertically.
        Assert.Equal(-1f, mask.projectionMatrix[1, 1]);

        GameObject sight = UnityEngine.Object.Instantiate(Scenes.Assets.Upgrades[5], Start + new Vector3(2, 0, 2), Quaternion.identity);
        Engine.Frame(Dt);
        var view = (RenderTexture)sight.transform.Find("Scope/Lens").GetComponent<Renderer>().material.GetTexture("_MainTex");
        // The lens texture is 2000 wide while the image it is blitted from is 1280 wide.
        Assert.Equal(2000, view.width);
        Assert.Equal(1280, view.blitSource.width);
        // The camera's own image goes on through the effect.
        Camera scope = sight.transform.Find("Scope").GetComponent<Camera>();
        // A 1280 by 720 temporary target replaces the scope's own, and the effect has to blit from
        // it.
        scope.targetTexture = RenderTexture.GetTemporary(1280, 720);
        Engine.Frame(Dt);
        Assert.Equal(1280, scope.targetTexture.blitSource.width);
    }

    [Fact]
    public void RepairProbesRebuildsTheProbesFromAmbientAndLights()
    {
        Load("Monde1", 1);
        GameObject repair = Find("Probes");
        LightProbes probes = LightmapSettings.lightProbes;
        // The first coefficient of the first probe is kept from before the repair, for comparison.
        float lit = probes.bakedProbes[0][0, 0];
        Light[] lights = repair.GetComponent<RepairProbes>().m_Lights;

        // Without lights the probes hold the ambient colour alone: what they held is cleared.
        repair.GetComponent<RepairProbes>().m_Lights = new Light[0];
        // Sending Start runs the rebuild again using the current light list.
        repair.SendMessage("Start");
        SphericalHarmonicsL2 p = probes.bakedProbes[0];
        // Red, green and blue coefficient 0 hold the ambient colour, and the directional term
        // p[0,1] is zero.
        Assert.Equal(new[] { 0.2f, 0.2f, 0.25f, 0f }, new[] { p[0, 0], p[1, 0], p[2, 0], p[0, 1] });
        Assert.True(lit > p[0, 0]);

        // A spot light is skipped; a point light fades with the distance.
        Find("Sun").GetComponent<Light>().type = LightType.Spot;
        // The sun is turned into a spot light so it gets skipped, and the lamp is placed 0.5 above
        // probe 0.
        Find("Lamp").transform.position = probes.positions[0] + new Vector3(0, 0.5f, 0);
        repair.GetComponent<RepairProbes>().m_Lights = lights;
        repair.SendMessage("Start");
        SphericalHarmonicsL2 near = probes.bakedProbes[0], far = probes.bakedProbes[1];
        // Probe 0's excess over the 0.2 ambient has to be more than ten times that of probe 1, and
        // probe 1 must still get some light.
        Assert.True(near[0, 0] - 0.2f > 10 * (far[0, 0] - 0.2f) && far[0, 0] > 0.2f);
        Assert.True(near[0, 1] > 0);
    }

    [Fact]
    public void GizmosDrawTheArrowsAndWaypointsWrap()
    {
        Load("Monde1", 1);
        Vector3 a = Find("Checkpoint1_1").transform.position, b = Find("Checkpoint1_2").transform.position;
        Engine.DrawGizmos();
        var magenta = Gizmos.Lines.Where(l => l.color == new Color(255, 0, 255)).ToArray();
        // Exactly three lines match this colour: the shaft from a to b and two arrowhead strokes.
        Assert.Equal(3, magenta.Length);
        Assert.True(magenta[0].from == a && magenta[0].to == b);
        foreach (var head in magenta.Skip(1))
        {
            Assert.True(head.from == b);
            // Each stroke starts at b, is 0.8 long and lies 15 degrees from the direction back
            // toward a.
            Assert.Equal(0.8f, Vector3.Distance(head.from, head.to), 4);
            float angle = Mathf.Acos(Vector3.Dot((head.to - head.from).normalized, (a - b).normalized)) * Mathf.Rad2Deg;
            Assert.Equal(15f, angle, 2);
        }
        // The drone's patrol and the scene's track, each closed by an arrow in the same yellow.
        Assert.Equal(21, Gizmos.Lines.Count(l => l.color == new Color(255, 255, 0)));
        var points = Enumerable.Range(0, 4).Select(i => Find("Waypoint" + i)).ToArray();
        WaypointTracks tracks = Find<WaypointTracks>();
        // Indices wrap around the four points, so 7 mod 4 gives index 3, the same point as
        // GetPoint(3).
        Assert.Equal(points[3], tracks.GetPoint(7));
        Assert.Equal(points[3], tracks.GetPoint(3));
        // An empty path yields null instead of throwing.
        Assert.Null(Scenes.Make("Empty").AddComponent<WaypointTracks>().Set("PointPath", new GameObject[0]).GetPoint(0));

        // A heavy bot is spawned 20 units ahead of the start and 0.8 below it; 0.2 seconds lets it
        // start before the gizmos are drawn.
        GameObject heavy = UnityEngine.Object.Instantiate(Scenes.Assets.HeavyBot, Start + new Vector3(0, -0.8f, 20), Quaternion.identity);
        Wait(0.2f);
        Engine.DrawGizmos();
        // Its track is closed by a line from the last waypoint back to the first.
        Assert.Contains(Gizmos.Lines, l => l.from == points[3].transform.position && l.to == points[0].transform.position);
        Assert.Contains(Gizmos.Lines, l => l.from == points[1].transform.position && l.to == points[2].transform.position);
        Vector3 top = heavy.transform.Find("Top").position;
        // A line of length 5, within 1e-3, leaves the bot's Top point.
        Assert.Contains(Gizmos.Lines, l => l.from == top && Mathf.Abs(Vector3.Distance(l.from, l.to) - 5) < 1e-3f);
    }

    [Fact]
    public void ShuttersAndDrawersOpenOnAHandAndStepsPlay()
    {
        Load("Monde1", 1);
        Rig.Left.transform.position = Find("Volet").transform.position;
        Rig.Right.transform.position = Find("Rangement").transform.position;
        // One frame lets the hand triggers fire, setting hasToOpen on both animators.
        Engine.Frame(Dt);
        Assert.True(Find("Shutters").GetComponent<Animator>().GetBool("hasToOpen"));
        Assert.True(Find("Drawer").GetComponent<Animator>().GetBool("hasToOpen"));
        // The Steps message has to start the walker's audio source.
        Find("Walker").SendMessage("Steps");
        Assert.True(Find("Walker").GetComponent<AudioSource>().isPlaying);
    }

    /// <summary>
    /// Serializes an object with BinaryFormatter, so that two objects can be compared field by
    /// field through their bytes.
    /// </summary>
    internal static byte[] Bytes(object o)
    {
        var s = new MemoryStream();
        new BinaryFormatter().Serialize(s, o);
        return s.ToArray();
    }

    [Fact]
    public void PublicDataCalls()
    {
        var kills = new Statistics(1.5f, 1);
        kills.UpdateStatistics(2f, 3);
        // The update adds to each field: 1.5 + 2 = 3.5 and 1 + 3 = 4.
        Assert.Equal(Bytes(new Statistics(3.5f, 4)), Bytes(kills));

        var belt = new WeaponsToSave();
        // GetAdds gives a copy, so changing it leaves the weapon as it was until SetAdd stores it.
        ADDS copy = belt.LeftWeapon.GetAdds();
        copy.SetAdd(new ADDS(ADDSTYPE.SIGHT, ADDSOBJECT.OPTIC1));
        Assert.Equal(ADDSTYPE.NONE, belt.LeftWeapon.GetAdds().GetAddType());
        belt.LeftWeapon.SetAdd(copy);
        Assert.Equal(ADDSOBJECT.OPTIC1, belt.LeftWeapon.GetAdds().GetObject());
        // RemoveAdd brings the type back to NONE.
        belt.LeftWeapon.RemoveAdd();
        Assert.Equal(ADDSTYPE.NONE, belt.LeftWeapon.GetAdds().GetAddType());
    }
}
