// A mission: its weapons, robots, health and checkpoints.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host;

/// <summary>
/// Most tests load Monde1 for one mission and drive the rig through the faked controller state in
/// OVRInput. Robots are spawned close to the mission's start, at offsets along +z.
/// </summary>
public class MissionTests
{
    static Scenes.Rig Rig => Scenes.MissionRig;
    /// <summary>
    /// Missions are numbered from 1 and MissionStarts from 0, so mission 2 reads MissionStarts[1].
    /// </summary>
    static Vector3 Start(int mission) => Scenes.MissionStarts[mission - 1];
    /// <summary>
    /// The rig's root stands 0.8 above the floor; the teleport test expects the same 0.8 above a
    /// landing point.
    /// </summary>
    static Vector3 Floor(int mission) => Start(mission) + new Vector3(0, -0.8f, 0);

    /// <summary>
    /// Reads the machine's private CurrentState by reflection. If the field is renamed, GetField
    /// returns null and the call throws.
    /// </summary>
    public static State Current(StateMachine machine) =>
        (State)typeof(StateMachine).GetField("CurrentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(machine);

    static StateMachineAI Spawn(GameObject prefab, Vector3 at)
    {
        // Yaw 180 turns the robot toward -z, back at the player, since robots are spawned further
        // along +z.
        GameObject robot = Object.Instantiate(prefab, at, Quaternion.Euler(0, 180, 0));
        // One frame lets the new robot run its first update before the test reads its components.
        Engine.Frame(Dt);
        return robot.GetComponent<StateMachineAI>();
    }

    /// <summary>Takes the weapon on a rack with the right hand and lets it settle in the hand.</summary>
    static FireWeapons TakeFromRack(string rack)
    {
        Assert.True(Grab(Rig.Right, Find(rack).transform.GetChild(0)));
        // Brings the hand back to a fixed spot in front of the body, then waits 1 s so the weapon
        // settles. The cast throws if the rack holds something that is not a FireWeapons.
        Rig.Right.transform.localPosition = new Vector3(0.25f, 1.3f, 0.4f);
        Wait(1);
        return (FireWeapons)Rig.Right.EquippedWeapon;
    }

    /// <summary>Mission 1 with this weapon on the right of the belt, taken in the right hand.</summary>
    static FireWeapons WithRightWeapon(WeaponsType type)
    {
        Reset(1);
        WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetWeapon(type);
        // Clearing notLoaded has the belt set above taken as already loaded;
        // ManagersLoadTheirSavesAtStart shows that loading the saves also leaves the flag false.
        WeaponsManager.notLoaded = false;
        Open("Monde1");
        return TakeFromRack("RackRight");
    }

    static void Aim(HandsWeapon hand, Vector3 at) => hand.transform.rotation = Quaternion.LookRotation(at - hand.transform.position);

    [Fact]
    public void LoadLevelResetsTheScoreLoadsTheWorldAndPlacesThePlayer()
    {
        Load("Menu");
        GlobalController.Score = 50;
        GlobalController.Shots = 3;
        // Clicks the mission button through its onClick, including inactive buttons, as
        // MenuTests.Click does.
        Find("Canvas").GetComponentsInChildren<Button>(true).First(b => b.name == "Mission2").onClick.Invoke();
        Assert.True(Run(() => SceneManager.GetActiveScene().name == "Monde1", 1));
        Engine.Frame(Dt);
        // The sum is zero, so loading the level cleared the 50 points and 3 shots set above.
        Assert.Equal(0, GlobalController.Score + GlobalController.Shots);
        Assert.Equal(2, MissionsManager.activeMission);
        Assert.Equal(Start(2), Rig.Root.transform.position);
        Assert.NotNull(Find("Sun"));
        // Only the active mission's path is in the world, and the tutorial exists only for mission
        // 1.
        Assert.NotNull(Find("Path2"));
        Assert.Null(Find("Path1"));
        Assert.Null(Find("Path3"));
        Assert.Null(Find("Tuto"));
    }

    [Fact]
    public void TutorialShowsItsSixHintsInTurn()
    {
        Load("Monde1", 1);
        Text hint = Find("TutoText").GetComponent<Text>();
        var shown = new List<string>();
        Run(() =>
        {
            // Records each hint once by comparing with the last one kept (shown[^1]); the run
            // stops when IngameController is gone, within 40 s.
            if (hint.text != "" && (shown.Count == 0 || shown[^1] != hint.text)) shown.Add(hint.text);
            return Find("IngameController") == null;
        }, 40);
        Assert.Equal(new[] { "Use the stick to TELEPORT yourself", "Turn by moving the stick while teleporting", "Grab the WEAPONS on your belt",
            "Grab the KATANA in your back", "Reach the CHECKPOINTS", "Kill them all" }, shown);
        Assert.Null(Find("IngameController"));
    }

    [Fact]
    public void BeltRacksHoldTheSavedLoadoutAndRefill()
    {
        Reset(1);
        // An SMG with its mag on the left of the belt, saved so that Monde1 builds its racks from
        // the file.
        WeaponsManager.GetWeaponsOnBelt.LeftWeapon = new CompleteWeapon(WeaponsType.SMG, new ADDS(ADDSTYPE.MAGS, ADDSOBJECT.SMG_MAG));
        SaveLoadClass.SaveWeapons();
        WeaponsManager.GetWeaponsOnBelt = null;
        Open("Monde1");
        Transform left = Find("RackLeft").transform;
        FireWeapons smg = left.GetChild(0).GetComponent<FireWeapons>();
        Assert.Equal("SMG(Clone)", smg.name);
        // The mag upgrade raises the SMG's magazine from the 25 shown in the menu to 33, and the
        // rack hands it out full.
        Assert.Equal(33, smg.MaxLoad);
        Assert.Equal(33, smg.CurrentLoad);
        Assert.Equal("SMG_MAG(Clone)", smg.transform.Find("UpgradePos/MAGS").GetChild(0).name);
        Assert.Equal("Pistol_GUN(Clone)", Find("RackRight").transform.GetChild(0).name);
        Assert.Equal("Katana(Clone)", Find("RackKatana").transform.GetChild(0).name);
        // No reload yet: the bar stays hidden.
        Image fill = Find("WeaponReloadLeft").transform.GetChild(3).GetComponent<Image>();
        Assert.False(fill.gameObject.activeSelf);

        // Taking the SMG empties the rack. Half the bar after 5 s, then a new SMG within another
        // 5.5 s, points to a reload of about 10 s.
        Assert.True(Grab(Rig.Left, smg.transform));
        Wait(5);
        Assert.InRange(fill.fillAmount, 0.45f, 0.55f);
        Assert.Equal(0, left.childCount);
        Assert.True(Run(() => left.childCount == 1, 5.5f));
        Assert.Equal(1f, fill.fillAmount);

        Assert.True(Grab(Rig.Right, Find("RackKatana").transform.GetChild(0)));
        // At 7 s the katana bar is near 0.7, which also fits a reload of about 10 s.
        Wait(7);
        Assert.True(Find("KatanaReload").transform.Find("Fill").gameObject.activeSelf);
        Assert.InRange(Find("KatanaReload").transform.Find("Fill").GetComponent<Image>().fillAmount, 0.65f, 0.75f);

        // A rack that reloads in 6 s: its bar is half full after 3 s.
        Transform right = Find("RackRight").transform;
        right.GetComponent<PlayerRacks>().Set("ReloadTime", 6f);
        GameObject ui = Find("WeaponReloadRight");
        // A copy of the right reload UI, whose child 1 Image is the bar checked below.
        Image sixFill = Object.Instantiate(ui, ui.transform.parent).transform.GetChild(1).GetComponent<Image>();
        // The left hand still holds the SMG; opening it first lets Grab close it again on the
        // right rack's weapon.
        OVRInput.LeftHand.HandTrigger = 0;
        Wait(0.1f);
        Assert.True(Grab(Rig.Left, right.GetChild(0)));
        Wait(3);
        // 3 s of a 6 s reload: 3 / 6 = 0.5 of the bar.
        Assert.InRange(sixFill.fillAmount, 0.45f, 0.55f);
    }

    [Fact]
    public void HandsTargetGrabHoldAndThrow()
    {
        Load("Monde1", 1);
        // The hands at rest are not in the katana's reach.
        Wait(0.1f);
        // At rest the katana is not on the outlined layer, so neither hand has it in reach.
        Assert.NotEqual(Scenes.OutlinedObjects, Find("RackKatana").transform.GetChild(0).gameObject.layer);
        Transform pistol = Find("RackLeft").transform.GetChild(0);
        Rig.Left.transform.position = pistol.position;
        Wait(0.05f);
        Assert.Equal(Scenes.OutlinedObjects, pistol.gameObject.layer);
        OVRInput.LeftHand.HandTrigger = 1;
        // The index trigger is almost fully pressed while grabbing; the animator bools checked
        // below reflect it.
        OVRInput.LeftHand.IndexTrigger = 0.95f;
        Assert.True(Run(() => Rig.Left.EquippedWeapon != null, 0.5f));
        Assert.Equal(Rig.Left.transform.Find("TakenPos"), pistol.parent);
        // Taked comes after the pull into TakenPos, once the pistol sits at its local origin.
        Assert.True(Run(() => ((Takable)Rig.Left.EquippedWeapon).Statetakable == TakableState.Taked, 3));
        Assert.Equal(Vector3.zero, pistol.localPosition);
        Animator hand = Rig.Left.GetComponent<Animator>();
        Assert.True(hand.GetBool("Pistolet") && hand.GetBool("IndexPushed") && hand.GetBool("MajeurPushed"));
        Assert.Equal(1f, hand.GetLayerWeight(1));
        Assert.Equal(1f, hand.GetLayerWeight(3));

        Rig.Left.transform.rotation = Quaternion.identity;
        Rig.Root.transform.rotation = Quaternion.identity;
        // With hand and root both unrotated, the controller's velocity (0, 0, 3) is also the world
        // velocity.
        OVRInput.LeftHand.Velocity = new Vector3(0, 0, 3);
        OVRInput.LeftHand.HandTrigger = 0;
        OVRInput.LeftHand.IndexTrigger = 0;
        Engine.Frame(Dt);
        Assert.Null(Rig.Left.EquippedWeapon);
        Assert.Null(pistol.parent);
        // A release at 3 m/s throws the pistol at 6 m/s, twice the hand's speed, to one decimal.
        Assert.Equal(6f, pistol.GetComponent<Rigidbody>().velocity.z, 1);
        Engine.Frame(Dt);
        Assert.False(hand.GetBool("Pistolet"));

        // Taken again, a shot's vibration still stops after 0.25 s.
        OVRInput.LeftHand.Velocity = Vector3.zero;
        Assert.True(Grab(Rig.Left, pistol));
        Assert.IsType<Pistolet>(Rig.Left.EquippedWeapon);
        Wait(1);
        Pull(OVRInput.LeftHand);
        // A shot sets the controller vibration to (0.75, 0.5); 0.3 s later it is (1, 0), so it has
        // stopped within 0.25 s.
        Assert.Equal((0.75f, 0.5f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        Wait(0.3f);
        Assert.Equal((1f, 0f), OVRInput.GetControllerVibration(OVRInput.Controller.LTouch));
        OVRInput.LeftHand.HandTrigger = 0;
        Engine.Frame(Dt);

        // Nothing in reach: the hand targets what it points at.
        Transform katana = Find("RackKatana").transform.GetChild(0);
        // The katana is 2 m away, out of reach, so the outline comes from pointing at it.
        Rig.Right.transform.position = katana.position + new Vector3(0, 0, -2);
        Aim(Rig.Right, katana.position);
        Wait(0.05f);
        Assert.Equal(Scenes.OutlinedObjects, katana.gameObject.layer);
    }

    [Fact]
    public void PistolShotKillsARobotWithItsEffects()
    {
        Load("Monde1", 1);
        FireWeapons pistol = TakeFromRack("RackRight");
        // A robot 10 m ahead on the floor, in line with the right hand after Aim.
        StateMachineAI robot = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 10));
        GameObject body = robot.gameObject;
        Aim(Rig.Right, robot.transform.Find("Torso").position);
        Wait(0.2f);
        int score = GlobalController.Score;
        // The trigger is down for exactly one frame; its effects are checked before the next frame
        // and after it.
        OVRInput.RightHand.IndexTrigger = 1;
        Engine.Frame(Dt);
        OVRInput.RightHand.IndexTrigger = 0;
        Assert.Equal((0.75f, 0.5f), OVRInput.GetControllerVibration(OVRInput.Controller.RTouch));
        Assert.True(pistol.GetComponent<LineRenderer>().enabled);
        Assert.NotNull(Find("ImpactEnemy(Clone)"));
        Engine.Frame(Dt);
        Assert.Equal(1, GlobalController.Shots);
        Assert.Equal(0, GlobalController.MissedShots);
        // The pistol's 12 rounds minus one shot leaves 11, and the ammo label shows the same.
        Assert.Equal(11, pistol.CurrentLoad);
        Assert.Equal("11", Text(pistol.transform.Find("Canvas/Balles")));
        Assert.Equal(1, pistol.transform.Find("PS").GetComponent<ParticleSystem>().emitted);
        // Unity's bool conversion makes a destroyed object false, so one pistol shot killed the
        // robot.
        Assert.False(robot);
        Assert.True(GlobalController.Score > score);
        Wait(0.3f);
        Assert.Equal((1f, 0f), OVRInput.GetControllerVibration(OVRInput.Controller.RTouch));
        Assert.False(pistol.GetComponent<LineRenderer>().enabled);
        Wait(1);
        // The impact effect is gone 1.3 s after the shot.
        Assert.Null(Find("ImpactEnemy(Clone)"));
        // The body stays on the ground, comes to rest, dissolves and goes.
        Assert.Equal(Floor(1).y, body.transform.position.y, 2);
        Assert.True(Run(() => !body, 5));

        // Holding the trigger fires no more single shots; ReloadMax fills the magazine.
        OVRInput.RightHand.IndexTrigger = 1;
        Wait(0.5f);
        OVRInput.RightHand.IndexTrigger = 0;
        // Half a second of holding fired only the first shot: 11 becomes 10.
        Assert.Equal(10, pistol.CurrentLoad);
        pistol.ReloadMax();
        Assert.Equal(12, pistol.CurrentLoad);
    }

    [Fact]
    public void AutofireKeepsItsRateAndMissesAreCounted()
    {
        FireWeapons smg = WithRightWeapon(WeaponsType.SMG);
        // Aimed one down and two forward, into the ground close by, so every shot is a miss.
        Aim(Rig.Right, Rig.Right.transform.position + new Vector3(0, -1, 2));
        Wait(0.2f);
        OVRInput.RightHand.IndexTrigger = 1;
        Wait(0.5f);
        OVRInput.RightHand.IndexTrigger = 0;
        Engine.Frame(Dt);
        // Half a second of holding, about 30 frames, fires eight shots; 25 minus 8 leaves 17
        // rounds.
        Assert.Equal(8, GlobalController.Shots);
        Assert.Equal(GlobalController.Shots, GlobalController.MissedShots);
        Assert.Equal(25 - GlobalController.Shots, smg.CurrentLoad);
        Assert.NotNull(Find("Impact(Clone)"));
    }

    [Fact]
    public void ShotIntoNothingMakesTheRobotsReplan()
    {
        Load("Monde1", 1);
        TakeFromRack("RackRight");
        StateMachineAI robot = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 45));
        StateMove move = robot.GetComponent<StateMove>();
        Vector3 before = move.TargetDestination;
        // Straight up hits nothing. The shot counts, but not as a miss, and the 45 m robot still
        // picks a new destination.
        Aim(Rig.Right, Rig.Right.transform.position + Vector3.up);
        Wait(0.2f);
        Pull(OVRInput.RightHand);
        Assert.Equal(1, GlobalController.Shots);
        Assert.Equal(0, GlobalController.MissedShots);
        Assert.NotEqual(before, move.TargetDestination);
    }

    [Fact]
    public void ShotgunFiresItsPellets()
    {
        FireWeapons shotgun = WithRightWeapon(WeaponsType.SHOTGUN);
        StateMachineAI robot = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 4));
        Aim(Rig.Right, robot.transform.Find("Torso").position);
        Wait(0.2f);
        Pull(OVRInput.RightHand);
        // Each pellet that hits counts as a shot, so between one and five of the five count as
        // hits. One shell leaves 5 in the magazine.
        Assert.InRange(GlobalController.Shots - GlobalController.MissedShots, 1, 5);
        Assert.Equal(5, shotgun.transform.Find("Pellets").GetComponentsInChildren<LineRenderer>().Length);
        Assert.False(robot);
        Assert.Equal(5, shotgun.CurrentLoad);

        // Every pellet that hits counts as a shot; one in the ground is a miss as well.
        int shots = GlobalController.Shots, missed = GlobalController.MissedShots;
        Aim(Rig.Right, Rig.Right.transform.position - Vector3.up);
        Wait(1);
        Pull(OVRInput.RightHand);
        // Straight down, all five pellets hit the ground: five shots and five misses.
        Assert.Equal((shots + 5, missed + 5), (GlobalController.Shots, GlobalController.MissedShots));
    }

    [Fact]
    public void LaserDrawsTheSightAndTheLensShowsWhileHeld()
    {
        Load("Monde1", 1);
        GameObject laser = Object.Instantiate(Scenes.Assets.Upgrades[1], Start(1) + new Vector3(3, 1, 0), Quaternion.identity);
        Engine.Frame(Dt);
        LineRenderer line = laser.GetComponent<LineRenderer>();
        // Upgrades[1] draws its sight 25 units along its forward axis when nothing is in the way.
        Assert.Equal(laser.transform.position + Vector3.forward * 25, line.GetPosition(1));
        // Pitched 90° to face down, the line ends on the floor, checked to three decimals.
        laser.transform.rotation = Quaternion.Euler(90, 0, 0);
        Engine.Frame(Dt);
        Assert.Equal(Floor(1).y, line.GetPosition(1).y, 3);

        GameObject ar = Object.Instantiate(Scenes.Assets.AR, Start(1) + new Vector3(0.5f, 1, 1), Quaternion.identity);
        Engine.Frame(Dt);
        Transform lens = ar.transform.Find("Scope/Lens");
        // The scope lens stays off until a hand holds the AR.
        Assert.False(lens.gameObject.activeSelf);
        Assert.True(Grab(Rig.Right, ar.transform));
        Engine.Frame(Dt);
        Assert.True(lens.gameObject.activeSelf);
    }

    [Fact]
    public void KatanaSettlesInTheHandAndCutsARobot()
    {
        Load("Monde1", 1);
        Assert.True(Grab(Rig.Right, Find("RackKatana").transform.GetChild(0)));
        Sabre katana = (Sabre)Rig.Right.EquippedWeapon;
        Assert.True(Run(() => katana.Statetakable == TakableState.Taked, 3));
        // Once settled, the katana is frozen in place yet not kinematic.
        Assert.Equal(RigidbodyConstraints.FreezeAll, katana.Rigidbody.constraints);
        Assert.False(katana.Rigidbody.isKinematic);

        StateMachineAI robot = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 3));
        Transform torso = robot.transform.Find("Torso");
        GameObject body = robot.gameObject;
        // Moving the hand into the torso cuts it loose (no parent) and kills the robot.
        Rig.Right.transform.position = torso.position;
        Wait(0.1f);
        Assert.Null(torso.parent);
        Assert.False(robot);
        Rig.Right.transform.localPosition = new Vector3(0.25f, 1.3f, 0.4f);
        Wait(1);
        // The body is checked on the floor to two decimals, then both the cut torso and the body
        // must be gone within 5 s.
        Assert.Equal(Floor(1).y, body.transform.position.y, 2);
        Assert.True(Run(() => !torso && !body, 5));
    }

    [Fact]
    public void HolstersKeepTheirItems()
    {
        Load("Monde1", 1);
        GameObject holster = Find("Holster");
        Rack rack = holster.GetComponent<Rack>();
        // Dropped 0.1 m from the holster, the pistol snaps in and becomes the rack's weapon within
        // 3 s.
        GameObject pistol = Object.Instantiate(Scenes.Assets.Pistol, holster.transform.position + new Vector3(0.1f, 0, 0), Quaternion.identity);
        Assert.True(Run(() => pistol.GetComponent<Weapons>().Statetakable == TakableState.Taked, 3));
        Assert.Equal(holster.transform, pistol.transform.parent);
        Assert.Equal(pistol.GetComponent<Weapons>(), rack.EquippedWeapon);
        Assert.True(Grab(Rig.Right, pistol.transform));
        Engine.Frame(Dt);
        Assert.Null(rack.EquippedWeapon);
        Assert.Equal(Rig.Right.transform.Find("TakenPos"), pistol.transform.parent);

        GameObject stand = Find("UpgradeStand");
        // The laser sight left on the stand goes to the SIDERack, the stand's rack for its kind.
        GameObject laser = Object.Instantiate(Scenes.Assets.Upgrades[1], stand.transform.position, Quaternion.identity);
        Wait(0.1f);
        Transform side = stand.transform.Find("SIDERack");
        Assert.Equal(side, laser.transform.parent);
        Assert.Equal(laser.GetComponent<Takable>(), side.GetComponent<RackByAdds>().EquippedWeapon);
        Takable katana = Find("Pedestal").GetComponent<RackByTakable>().EquippedWeapon;
        Assert.Equal("Katana(Clone)", katana.name);
        Assert.True(Grab(Rig.Left, katana.transform));
        Assert.Equal(Rig.Left.transform.Find("TakenPos"), katana.transform.parent);

        Transform head = Rig.Head.transform;
        // The head is moved, tilted 20° and turned 30°.
        head.localPosition = new Vector3(0.2f, 1.7f, 0.1f);
        head.localRotation = Quaternion.Euler(20, 30, 0);
        Transform turner = Find("WeaponDisplay").transform;
        Engine.Frame(Dt);
        // The rack space follows the head's x and z at height 0, and turns only with its 30° yaw.
        Assert.Equal(new Vector3(0.2f, 0, 0.1f), Rig.RackSpace.transform.localPosition);
        Assert.True(Quaternion.Euler(0, 30, 0) == Rig.RackSpace.transform.localRotation);
        float turned = turner.eulerAngles.y;
        Engine.Frame(Dt);
        // The display turns 0.3° a frame, about 18° a second at 60 frames per second.
        Assert.Equal(turned + 0.3f, turner.eulerAngles.y, 3);
    }

    [Fact]
    public void RobotsShootChaseAndWait()
    {
        Load("Monde1", 1);
        StateMachineAI shooter = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 8));
        // At 8 m the robot is shooting from its first frame, and a bullet appears within 1.5 s.
        Assert.IsType<StateShoot>(Current(shooter));
        Assert.True(Run(() => Find<BulletScript>() != null, 1.5f));
        BulletScript bullet = Find<BulletScript>();
        Assert.Equal(shooter.transform, bullet.shooter);
        Assert.Equal(35f, bullet.InitialVelocity);
        Vector3 toPlayer = (Rig.RackSpace.transform.position - bullet.transform.position).normalized;
        // A dot product above 0.98 puts the bullet's path within about 11° of the line to the rack
        // space.
        Assert.True(Vector3.Dot(bullet.GetComponent<Rigidbody>().velocity.normalized, toPlayer) > 0.98f);

        Load("Monde1", 1);
        StateMachineAI chaser = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 55));
        // Out of range, it does not stop to shoot before it has a path.
        Assert.False(Run(() => Current(chaser) is StateShoot, 2));
        // The chaser has moved from 55 to under 50 m in 2 s without once entering StateShoot.
        Assert.True(chaser.transform.position.z < Start(1).z + 50);

        // Off the navmesh, with the player out of range and out of sight, a robot waits.
        Load("Monde1", 1);
        Rig.Root.transform.position = Start(1) + new Vector3(0, 0, 40);
        // A 20 by 10 wall at -20 stands between the player, moved to +40, and the robot spawned at
        // -30.
        GameObject wall = Scenes.Make("Wall", null, Start(1) + new Vector3(0, 0, -20), Scenes.Map);
        wall.AddComponent<BoxCollider>().size = new Vector3(20, 10, 1);
        StateMachineAI stuck = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, -30));
        Assert.True(Run(() => Current(stuck) is StateWait, 2));
        Vector3 at = stuck.transform.position;
        Wait(1);
        Assert.IsType<StateWait>(Current(stuck));
        // A waiting robot does not move at all over a full second.
        Assert.Equal(at, stuck.transform.position);
        Object.Destroy(wall);
        Rig.Root.transform.position = Start(1) + new Vector3(0, 0, -10);
        // With the wall gone and the player 20 m away, the robot starts shooting within 1 s.
        Assert.True(Run(() => Current(stuck) is StateShoot, 1));
    }

    [Fact]
    public void DeathDropsTheWeaponAndCountsTheKill()
    {
        Load("Monde1", 1);
        StateMachineAI robot = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 8));
        GameObject weapon = robot.InstantiatedEquippedWeapon;
        // Damage is subtracted from HP: 10 - 4 = 6, so the next 6 points are lethal.
        robot.TakeDamage(4);
        Assert.Equal(6, robot.HP);
        int score = GlobalController.Score;
        robot.TakeDamage(6);
        // The kill is worth more than 400 points.
        Assert.True(GlobalController.Score > score + 400);
        Engine.Frame(Dt);
        Assert.False(robot);
        // The dead robot's weapon drops free: no parent, under physics, and ready to be taken.
        Assert.Null(weapon.transform.parent);
        Assert.False(weapon.GetComponent<Rigidbody>().isKinematic);
        Assert.True(weapon.GetComponent<Weapons>().TakeCollider.enabled);
    }

    [Fact]
    public void HeavyRobotRoamsLocksOnAndAttacks()
    {
        Load("Monde1", 3);
        // The player stands 18 m from the heavy bot, which may take up to 60 s to roam and then
        // lock on.
        Rig.Root.transform.position = Start(3) + new Vector3(0, 0, 12);
        StateMachineAI heavy = Spawn(Scenes.Assets.HeavyBot, Floor(3) + new Vector3(0, 0, 30));
        Vector3 spawn = heavy.transform.position;
        Assert.True(Run(() => Current(heavy) is StateShootHeavy, 60));
        Assert.NotEqual(spawn, heavy.transform.position);
        Assert.True(Run(() => Find<BulletScript>() != null, 2));
        Rigidbody bullet = Find<BulletScript>().GetComponent<Rigidbody>();
        // The heavy's bullets fly at 80, and within about 26° of the player's body.
        Assert.Equal(80f, bullet.velocity.magnitude, 1);
        Assert.True(Vector3.Dot(bullet.velocity.normalized, (Rig.Body.transform.position - bullet.transform.position).normalized) > 0.9f);
        // After firing, the heavy goes back to moving.
        Assert.IsType<StateMoveHeavy>(Current(heavy));

        // Lifted off the navmesh it finds no path to its roam point; set down, it roams again.
        Load("Monde1", 3);
        // Spawned 1.4 m up, then set down, the heavy must move away within 10 s.
        StateMachineAI lifted = Spawn(Scenes.Assets.HeavyBot, Floor(3) + new Vector3(0, 1.4f, 30));
        lifted.transform.position = Floor(3) + new Vector3(0, 0, 30);
        Assert.True(Run(() => lifted.transform.position != Floor(3) + new Vector3(0, 0, 30), 10));
    }

    [Fact]
    public void HeavyRobotBeamSweepsAndBurnsThePlayer()
    {
        Load("Monde1", 3);
        Rig.Root.transform.position = Start(3) + new Vector3(0, 0, 12);
        StateMachineAI heavy = Spawn(Scenes.Assets.HeavyBot, Floor(3) + new Vector3(0, 0, 30));
        DetectBulletCollide life = Find<DetectBulletCollide>();
        // Health starts full, so each burn shows as a plain drop.
        life.current = 100;
        Assert.True(Run(() => Current(heavy) is StateRay, 60));
        var healths = new List<float>();
        // Records health every frame, for up to 6 s, until the heavy moves again.
        Run(() => { healths.Add(life.current); return Current(heavy) is StateMoveHeavy; }, 6);
        // Passes only if no Beam(Clone) is left once the sweep ends.
        Assert.NotNull(Find("Beam(Clone)") == null ? "gone" : null);
        // Drops over 1 leave out small changes between frames, and each burn rounds to 25.
        var drops = healths.Zip(healths.Skip(1), (a, b) => a - b).Where(d => d > 1).ToArray();
        Assert.NotEmpty(drops);
        Assert.All(drops, d => Assert.Equal(25f, d, 0));
        // At most one burn each 0.1 s, whatever the frame rate.
        int[] burns = Enumerable.Range(1, healths.Count - 1).Where(i => healths[i - 1] - healths[i] > 1).ToArray();
        // Burns are counted in frames: 0.1 / Dt - 0.5 = 5.5, so two burns must be at least 6
        // frames apart.
        Assert.All(burns.Zip(burns.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= 0.1f / Dt - 0.5f));
    }

    [Fact]
    public void RobotBodiesAreGrabbedTornAndDissolved()
    {
        Load("Monde1", 1);
        StateMachineAI robot = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 3));
        Rig.Right.transform.position = robot.transform.position + Vector3.up;
        Wait(0.05f);
        OVRInput.RightHand.HandTrigger = 1;
        Wait(0.05f);
        // Gripping a live robot 1 m above its root carries the whole robot and turns its AI off.
        Assert.Equal(Rig.Right.transform.Find("TakenPos"), robot.transform.parent);
        Assert.False(robot.enabled);
        PhysicsWeapon part = robot.transform.Find("Torso").GetComponent<PhysicsWeapon>();
        Assert.True(part.enabled);
        Assert.True(Grab(Rig.Left, part.transform));
        Assert.Equal(Rig.Left.transform.Find("TakenPos"), part.transform.parent);
        Assert.True(Run(() => part.Statetakable == TakableState.Taked, 2));
        Engine.Frame(Dt);
        // After the torso settles in the other hand, its joint breaks at a force of 50.
        Assert.Equal(50f, part.joint.breakForce);
        OVRInput.LeftHand.HandTrigger = 0;
        Engine.Frame(Dt);
        // Letting go of the torso returns it to the robot; the robot itself is free two frames
        // after the right hand opens.
        Assert.Equal(robot.transform, part.transform.parent);
        OVRInput.RightHand.HandTrigger = 0;
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Assert.Null(robot.transform.parent);
        Assert.True(robot.enabled);
        // Let go alive, it stays alive.
        Wait(4);
        Assert.True(robot && !part.GetComponentInChildren<RobotDisappearShaderManager>().isDead);

        Transform torso = robot.transform.Find("Torso");
        // Sends the physics message by hand with a force of 60, over the break force of 50, which
        // tears the torso off.
        torso.gameObject.SendMessage("OnJointBreak", 60f);
        Assert.Empty(robot.GetComponent<RobotsWeapons>().Parts);
        GameObject body = robot.gameObject;
        Engine.Frame(Dt);
        Assert.False(robot);
        Material skin = body.transform.Find("Torso/Skin").GetComponent<SkinnedMeshRenderer>().material;
        // The dissolve value falls below -1 within 3 s on the Dissolve shader, and the body is
        // gone within 5 s more.
        Assert.True(Run(() => skin.GetFloat("_DissolveSize") < -1, 3));
        Assert.Equal("Dissolve", skin.shader.name);
        Assert.True(Run(() => !body, 5));

        StateMachineAI heavy = Spawn(Scenes.Assets.HeavyBot, Floor(1) + new Vector3(5, 0, 10));
        Rigidbody leg = heavy.transform.Find("Leg").GetComponent<Rigidbody>();
        Assert.True(leg.isKinematic);
        heavy.TakeDamage(10);
        // The heavy's leg is kinematic until its death makes it a ragdoll; the HeavyBots component
        // stays on.
        Assert.False(leg.isKinematic);
        Assert.True(heavy.GetComponent<HeavyBots>().enabled);
        GameObject heavyBody = heavy.gameObject;
        Assert.True(Run(() => !heavyBody, 6));

        // A light hit pushes a part loose; it is kinematic again, for its animation, after RecoverTime.
        StateMachineAI hit = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(-5, 0, 10));
        Rigidbody torsoBody = hit.transform.Find("Torso").GetComponent<Rigidbody>();
        torsoBody.GetComponent<OnColliderEnnemi>().Hit(torsoBody.transform.position, Vector3.forward, 10);
        Assert.False(torsoBody.isKinematic);
        Wait(1.5f);
        Assert.False(torsoBody.isKinematic);
        // Not kinematic 1.5 s after the hit, kinematic again within 2.5 s: RecoverTime falls
        // between the two.
        Assert.True(Run(() => torsoBody.isKinematic, 1));

        // Killed while held up, then thrown with a push alone: it falls.
        StateMachineAI held = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(5, 1, 3));
        Transform heldRoot = held.transform;
        RobotsWeapons ragdoll = held.GetComponent<RobotsWeapons>();
        // Puts the robot in the left hand's TakenPos as a grab would, then kills it there.
        ragdoll.Loot(Rig.Left.transform.Find("TakenPos").gameObject, OVRInput.Controller.LTouch);
        held.TakeDamage(10);
        ragdoll.Throw(Vector3.forward);
        // A push alone takes the dead, held robot to within 0.5 of the floor in 2 s.
        Assert.True(Run(() => heldRoot.position.y < Floor(1).y + 0.5f, 2));
    }

    [Fact]
    public void PlayerHealthRegeneratesAndBulletsHurtWithAHitMarker()
    {
        Load("Monde1", 1);
        DetectBulletCollide life = Find<DetectBulletCollide>();
        Assert.Equal(50f, life.current, 1);
        Wait(2);
        // Health starts at 50 and gains 1 in 2 s, half a point a second.
        Assert.Equal(51f, life.current, 1);
        life.current = 99.9f;
        Wait(1);
        // Regeneration stops at 100: 99.9 plus up to half a point still gives exactly 100.
        Assert.Equal(100f, life.current);

        GameObject shooter = Scenes.Make("Shooter", null, Start(1) + new Vector3(5, 1, 0));
        shooter.transform.rotation = Quaternion.LookRotation(Vector3.left);
        GameObject bullet = Object.Instantiate(Scenes.Assets.Bullet, Rig.Body.transform.position + new Vector3(2, 0, 0), Quaternion.identity);
        bullet.GetComponent<BulletScript>().shooter = shooter.transform;
        // Starting 2 m to the player's right at 20 m/s, the bullet hits in about 0.1 s and takes
        // 10 health.
        bullet.GetComponent<Rigidbody>().velocity = new Vector3(-20, 0, 0);
        Assert.True(Run(() => !bullet, 0.5f));
        Assert.Equal(90f, life.current, 0);
        DamagedTriangle marker = Find<DamagedTriangle>();
        Assert.Equal(Find("Hexagon").transform, marker.transform.parent);
        Assert.Equal(shooter.transform, marker.FromShooter);
        // The player sees it on the shooter's side, and at the top for a shot from ahead.
        Transform head = Rig.Head.transform;
        Assert.Equal(1.8f, Vector3.Dot(marker.transform.position - head.position, head.right), 3);
        // Only the shooter's rotation changes here, not its position, so the marker's place
        // follows the way the shooter faces.
        shooter.transform.rotation = Quaternion.LookRotation(-Player.PlayerTransform.forward);
        Engine.Frame(Dt);
        Assert.Equal(1.25f, Vector3.Dot(marker.transform.position - head.position, head.up), 3);
        Wait(2.1f);
        // The marker is gone 2.1 s after the hit.
        Assert.Null(Find<DamagedTriangle>());

        DetectBulletCollide.DamagePlayer(life.current);
        Assert.False(life.triggerDeath);
        // Damage equal to the current health does not trigger death; one more point does.
        DetectBulletCollide.DamagePlayer(1);
        Assert.True(life.triggerDeath);
    }

    [Fact]
    public void GameOverOpensOnceOnDeathAndItsButtonsLoad()
    {
        Load("Monde1", 1);
        DetectBulletCollide.DamagePlayer(1000);
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Assert.NotNull(Find("GameOverScreen"));
        Assert.Null(Find("Multiplier"));
        // Exactly one HandsMenu on each hand shows the game-over screen opened once, not each
        // frame.
        Assert.Single(Rig.Left.GetComponents<HandsMenu>());
        Assert.Single(Rig.Right.GetComponents<HandsMenu>());
        Assert.Equal(OVRInput.Button.SecondaryIndexTrigger, Rig.Right.GetComponent<HandsMenu>().m_button);
        Find("GameOverScreen").GetComponentsInChildren<Button>().First(b => b.name == "RetryButton").onClick.Invoke();
        Engine.Frame(Dt);
        Assert.Equal("Monde1", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find("Sun"));
        Assert.Null(Find("GameOverScreen"));
        Engine.Frame(Dt);
        DetectBulletCollide.DamagePlayer(1000);
        Wait(0.1f);
        Find("GameOverScreen").GetComponentsInChildren<Button>().First(b => b.name == "GameOverMenuButton").onClick.Invoke();
        Engine.Frame(Dt);
        // Retry reloads Monde1 with its world. A second death followed by the menu button goes
        // back to the Menu scene.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    static void WalkTo(Vector3 to)
    {
        Run(() =>
        {
            Vector3 d = to - Rig.Root.transform.position;
            d.y = 0;
            // Moves the root at most 0.1 m a frame on the ground plane, keeping its height, for up
            // to 10 s (600 frames, so up to 60 m).
            Rig.Root.transform.position += d.normalized * Mathf.Min(0.1f, d.magnitude);
            return d.magnitude < 0.05f;
        }, 10);
    }

    [Fact]
    public void CheckpointsStartWavesAndEndTheLevel()
    {
        Load("Monde1", 1);
        Transform first = Find("Checkpoint1_1").transform, second = Find("Checkpoint1_2").transform;
        Assert.Equal(Color.white, first.GetComponent<Renderer>().material.color);
        // The next checkpoint is drawn at alpha 0.3 until the one before it is reached.
        Assert.Equal(new Color(1, 1, 1, 0.3f), second.GetComponent<Renderer>().material.color);
        WalkTo(first.position);
        Engine.Frame(Dt);
        Assert.Equal(Color.white, second.GetComponent<Renderer>().material.color);
        StateMachineAI robot = Find<StateMachineAI>();
        // Reaching the first checkpoint spawns its wave at Spawner1_1.
        Assert.Equal(Find("Spawner1_1").transform.position, robot.transform.position);
        Assert.False(second.Find("Objectif").gameObject.activeSelf);
        robot.TakeDamage(100);
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        // The second checkpoint's objective marker shows two frames after the wave dies.
        Assert.True(second.Find("Objectif").gameObject.activeSelf);

        WalkTo(second.position);
        Engine.Frame(Dt);
        Find<StateMachineAI>().TakeDamage(100);
        Wait(4.5f);
        Assert.Equal("Monde1", SceneManager.GetActiveScene().name);
        // The last wave's death changes the scene after 4.5 s and within 5.5 s.
        Assert.True(Run(() => SceneManager.GetActiveScene().name == "Monde1_EndLevel", 1));
        Engine.Frame(Dt);
        Assert.NotNull(Find("Sun"));
    }

    [Fact]
    public void LastCheckpointOfABossLevelDropsTheSpaceshipAndTheBoss()
    {
        Load("Monde1", 3);
        foreach (string point in new[] { "Checkpoint3_1", "Checkpoint3_2" })
        {
            WalkTo(Find(point).transform.position);
            Engine.Frame(Dt);
            Find<StateMachineAI>().TakeDamage(100);
            Engine.Frame(Dt);
        }
        GameObject ship = Find("Spaceship(Clone)");
        Assert.True(ship.GetComponent<Animator>().GetBool("Drop"));
        // After both waves the spaceship drops and is marked destroyable; the boss is not there
        // yet.
        Assert.True(ship.GetComponent<Anim_SpaceShip>().destroyable);
        Assert.Null(Find("HeavyBot(Clone)"));
        Wait(6.6f);
        // The boss lands within 2 m of BossLanding3 by 6.6 s, and the ship is gone 9 s later while
        // the level goes on.
        Assert.True(Vector3.Distance(Find("BossLanding3").transform.position, Find("HeavyBot(Clone)").transform.position) < 2);
        Wait(9);
        Assert.Null(Find("Spaceship(Clone)"));
        Assert.Equal("Monde1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TeleportDrawsTheArcAndMovesThePlayer()
    {
        Load("Monde1", 1);
        StateMachineAI robot = Spawn(Scenes.Assets.Robot, Floor(1) + new Vector3(0, 0, 45));
        Vector3 target = robot.GetComponent<StateMove>().TargetDestination;
        LineRenderer arc = Find("LineRend_Tp").GetComponent<LineRenderer>();
        Aim(Rig.Right, Rig.Right.transform.position + new Vector3(0, -1, 3));
        OVRInput.RightHand.ThumbstickTouch = true;
        // Touching the stick starts aiming. Pushed fully right at (1, 0), it turns the player 90°
        // on landing.
        OVRInput.RightHand.Thumbstick = new Vector2(1, 0);
        Wait(0.3f);
        // While aiming, the arc has 21 points, time is slowed and the robot has already picked a
        // new destination.
        Assert.Equal(21, arc.positionCount);
        Assert.Equal(Color.green, arc.startColor);
        Assert.True(Time.timeScale < 1);
        Assert.NotEqual(target, robot.GetComponent<StateMove>().TargetDestination);
        Vector3 landing = Find("Target_Tp").transform.position;

        Aim(Rig.Right, Rig.Right.transform.position + Vector3.up);
        Wait(0.1f);
        // Aimed up with no ground to land on, the arc turns red.
        Assert.Equal(Color.red, arc.startColor);
        Aim(Rig.Right, Rig.Right.transform.position + new Vector3(0, -1, 3));
        Wait(0.1f);
        // Read again after aiming down once more, since the landing point follows the aim.
        landing = Find("Target_Tp").transform.position;
        OVRInput.RightHand.ThumbstickTouch = false;
        OVRInput.RightHand.Thumbstick = default;
        Engine.Frame(Dt);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(arc.enabled);
        Assert.True(Run(() => Rig.Root.transform.position != Start(1), 1));
        // The player lands 0.8 above the target, as in Floor, facing 90° right.
        Assert.Equal(landing + new Vector3(0, 0.8f, 0), Rig.Root.transform.position);
        Assert.Equal(90f, Rig.Root.transform.eulerAngles.y, 1);
        Wait(0.3f);
        Assert.True(Find("Fond noir (0)").GetComponent<Image>().color.a <= 0);
    }

    [Fact]
    public void CinematicMovesThePlayerAlongItsPoints()
    {
        Load("Monde1", 2);
        // Mission 2's first cinematic point is its start.
        Assert.Equal(Start(2), Find("CinematicPoint0").transform.position);
        Assert.Equal(Start(2), Rig.Root.transform.position);
        Wait(1.5f);
        Assert.True(Find("Fondu").GetComponent<Image>().color.a > 0.3f);
        Assert.True(Run(() => Rig.Root.transform.position == Find("CinematicPoint1").transform.position, 1.5f));
        // The fade is above 0.3 at 1.5 s, and clear again once the player reaches the next point,
        // within 3 s of the load.
        Assert.Equal(0f, Find("Fondu").GetComponent<Image>().color.a);
    }
}
