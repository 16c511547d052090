// The host's part of the start: what the engine's scene files would hold. On each scene load it
// builds the objects, components and prefabs that the scene's scripts look up or are handed, with
// blank placeholders for art and sound, and fills their serialized fields. No game logic here.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the contents of each scene as it loads: for each scene name it makes the objects,
/// components and prefabs that the game's scripts look up or are handed, with blank clips, shaders
/// and materials in place of art and sound. Install must run before the first scene load, because
/// it makes the shared Prefabs once and registers the sceneLoaded handler that picks a builder by
/// scene name. BuildRig makes the player's rig for the menu, mission and end-level scenes, and
/// BuildMonde1 also keeps its rig in MissionRig so the caller can drive its hands. Components are
/// wired with chained Set calls that return the same component, so one statement can fill several
/// serialized fields.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer indices, used both as GameObject.layer values and as bit positions in masks; for
    /// example the player-or-map mask is (1 &lt;&lt; 9) | (1 &lt;&lt; 12) = 512 + 4096 = 4608.
    /// </summary>
    public const int UI = 5, OutlinedObjects = 8, PlayerLayer = 9, Enemy = 10, Map = 12;

    // Where IngameController puts the player in missions 1, 2 and 3.
    public static readonly Vector3[] MissionStarts = { new Vector3(36, 19.5f, -59), new Vector3(65.8f, 6.5f, -48), new Vector3(51.3f, 35, 15.7f) };

    /// <summary>
    /// Shared by every Install call: installed stops a second handler from being registered, and
    /// prefabs keeps the one set of prefabs for all scene loads.
    /// </summary>
    static bool installed;
    static Prefabs prefabs;

    /// <summary>The prefabs of the project, made once outside every scene.</summary>
    public class Prefabs
    {
        /// <summary>
        /// Filled by MakePrefabs; later builders copy these references into serialized fields, so
        /// each must be set before any scene that uses it loads.
        /// </summary>
        public GameObject Pistol, AR, SMG, Shotgun, Katana, RobotRifle, Bullet, Robot, HeavyBot, Beam, Spaceship, Impact, ImpactEnemy,
            DamagedTriangle, ScoreLine, EndGameUI, Drone;
        /// <summary>
        /// Several builders reach into this array by index (1 is LASER, 5 is REDDOT1), so its order
        /// in MakePrefabs is part of the wiring.
        /// </summary>
        public GameObject[] Upgrades;
        /// <summary>
        /// One material shared by every menu laser and by the game-over screen.
        /// </summary>
        public Material LaserMaterial = new Material(new Shader("Unlit/Color"));
    }

    /// <summary>
    /// Null until the first Install call has run MakePrefabs.
    /// </summary>
    public static Prefabs Assets => prefabs;

    /// <summary>Names the project's layers, sets the save folder if none is set, and builds each scene on its load.</summary>
    public static void Install(string saveFolder)
    {
        // The indices here match the constants above, so names and masks refer to the same layers.
        Engine.NameLayer(OutlinedObjects, "OultinedObjects");
        Engine.NameLayer(PlayerLayer, "Player");
        Engine.NameLayer(Enemy, "Enemy");
        Engine.NameLayer(Map, "Map");
        // An existing PERSISTENT_DATA_PATH is kept; the given folder is used only when the
        // variable is empty or unset.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")))
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
        // Prefabs are made on the first call only and survive later calls, even after installed is
        // set.
        prefabs ??= MakePrefabs();
        if (installed) return;
        installed = true;
        // Runs once, together with the handler registration below.
        OVRInput.Connect();
        // Scene names not listed in the switch get no objects from here.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // These cases must match the names passed to SceneManager.LoadScene exactly; any other
            // name falls through and builds nothing.
            switch (scene.name)
            {
                case "Menu": BuildMenu(); break;
                case "Monde1": BuildMonde1(); break;
                case "Monde1_Background": BuildBackground(); break;
                case "Monde1_EndLevel": BuildEndLevel(); break;
            }
        };
    }

    // ---------------------------------------------------------------- helpers

    public static GameObject Make(string name, Transform parent = null, Vector3 local = default, int layer = 0)
    {
        // The layer is set when the object is made, defaulting to 0.
        var go = new GameObject(name) { layer = layer };
        // With worldPositionStays false the object keeps local coordinates, so the local position
        // below is relative to the parent; without a parent it is a world position.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = local;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>
    /// The RectTransform is given at creation so the Text sits on a UI transform; the label is
    /// parented before the component is added.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        Text t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Unlike Label, this uses Make, so the Image sits on the plain transform that Make creates.
    /// </summary>
    static Image Picture(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        return go.AddComponent<Image>();
    }

    /// <summary>A world-space menu button: the hand laser hits its collider, the click calls the action.</summary>
    static GameObject Button(string name, Transform parent, Vector3 local, UnityAction click)
    {
        // Every menu button goes on the UI layer with the BoardButton tag, and its text label
        // carries the button's own name.
        GameObject go = Make(name, parent, local, UI);
        go.tag = "BoardButton";
        // A thin 0.3 by 0.1 by 0.02 box is what the hand's laser ray can hit.
        Add<BoxCollider>(go).size = new Vector3(0.3f, 0.1f, 0.02f);
        Add<Image>(go);
        // The click action runs through the Button's onClick, so whatever presses the Button calls
        // it.
        Add<Button>(go).onClick.AddListener(click);
        Label("Text", go.transform, name);
        return go;
    }

    /// <summary>
    /// Silent mono clip at 8000 samples per second; the sample count is seconds times 8000,
    /// truncated, so 0.5 s gives 4000 samples and 0.3 s gives 2400.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);

    /// <summary>
    /// Each call makes a new material, so objects given Mat() never share one and changing one's
    /// color leaves the others alone.
    /// </summary>
    static Material Mat() => new Material(new Shader("Standard"));

    // ---------------------------------------------------------------- prefabs

    static Prefabs MakePrefabs()
    {
        // The lambda handed to Engine.Prefab fills p's fields and returns null; p itself is what
        // MakePrefabs returns.
        var p = new Prefabs();
        Engine.Prefab(() =>
        {
            // Ten upgrades; the last argument is the stat, nonzero only for the magazines (AR 10,
            // pistol 5, SMG 8).
            p.Upgrades = new[]
            {
                Upgrade("AR_MAG", ADDSTYPE.MAGS, ADDSOBJECT.AR_MAG, 10), Upgrade("LASER", ADDSTYPE.SIDE, ADDSOBJECT.LASER, 0),
                Upgrade("OPTIC1", ADDSTYPE.SIGHT, ADDSOBJECT.OPTIC1, 0), Upgrade("OPTIC2", ADDSTYPE.SIGHT, ADDSOBJECT.OPTIC2, 0),
                Upgrade("PISTOL_MAG", ADDSTYPE.MAGS, ADDSOBJECT.PISTOL_MAG, 5), Upgrade("REDDOT1", ADDSTYPE.SIGHT, ADDSOBJECT.REDDOT1, 0),
                Upgrade("REDDOT2", ADDSTYPE.SIGHT, ADDSOBJECT.REDDOT2, 0), Upgrade("SILENCOR1", ADDSTYPE.CANNONEND, ADDSOBJECT.SILENCOR1, 0),
                Upgrade("SILENCOR2", ADDSTYPE.CANNONEND, ADDSOBJECT.SILENCOR2, 0), Upgrade("SMG_MAG", ADDSTYPE.MAGS, ADDSOBJECT.SMG_MAG, 8),
            };
            // Index 1 is LASER, which gets a Laser and a LineRenderer.
            Add<Laser>(p.Upgrades[1]);
            Add<LineRenderer>(p.Upgrades[1]);
            // Index 5 is REDDOT1, which gets a Scope child with an enabled Camera and a Lens; the
            // Lens is passed to ReddotSight as its ShaderObject.
            GameObject scope = Make("Scope", p.Upgrades[5].transform);
            Add<Camera>(scope).enabled = true;
            GameObject lens = Make("Lens", scope.transform);
            Add<MeshRenderer>(lens).sharedMaterial = Mat();
            Add<ReddotSight>(scope).Set("ShaderObject", lens);

            // Firearm's last three values are the fire rate, magazine size and damage; the pistol
            // fires one shot per trigger pull, at rate 0.2, with 12 rounds and damage 5.
            p.Pistol = Firearm<Pistolet>("Pistol_GUN", WeaponsType.GUN, FireWeapons.ShootingType.TriggerOneByOne, 0.2f, 12, 5);
            p.AR = Firearm<RateFireWeapons>("AR", WeaponsType.AR, FireWeapons.ShootingType.Autofire, 0.1f, 30, 4);
            // Only the AR gets a Scope with a Lens; LenseScript is handed the component that
            // GetComponent<Weapons> finds on the AR.
            GameObject arScope = Make("Scope", p.AR.transform);
            Make("Lens", arScope.transform);
            Add<LenseScript>(arScope).Set("weap", p.AR.GetComponent<Weapons>());
            p.SMG = Firearm<RateFireWeapons>("SMG", WeaponsType.SMG, FireWeapons.ShootingType.Autofire, 0.05f, 25, 3);
            p.Shotgun = Firearm<Shotgun>("Shotgun", WeaponsType.SHOTGUN, FireWeapons.ShootingType.TriggerOneByOne, 0.8f, 6, 4);
            // Five dispersed pellets, as many as the Pellet children that Firearm makes for a
            // shotgun.
            p.Shotgun.GetComponent<Shotgun>().Set("Dispersion", 0.2f).Set("CountDisperted", 5).Set("lineRendMat", Mat());
            // The same values as the AR plus a WeaponAI; robots get this one as their
            // EquippedWeapon, not the player's AR.
            p.RobotRifle = Firearm<RateFireWeapons>("RobotRifle", WeaponsType.AR, FireWeapons.ShootingType.Autofire, 0.1f, 30, 4);
            Add<WeaponAI>(p.RobotRifle);

            // The katana has a trigger capsule along its local z axis (direction 2) and a solid
            // box of the same 0.9 length.
            p.Katana = Make("Katana");
            Make("TakePos", p.Katana.transform);
            var take = Add<CapsuleCollider>(p.Katana);
            (take.isTrigger, take.radius, take.height, take.direction) = (true, 0.1f, 0.9f, 2);
            Add<BoxCollider>(p.Katana).size = new Vector3(0.05f, 0.05f, 0.9f);
            Add<Sabre>(p.Katana);
            // No Rigidbody is added here; this reads one that must already be on the object once
            // Sabre is added.
            p.Katana.GetComponent<Rigidbody>().isKinematic = true;

            // A 0.05 m sphere whose Rigidbody has gravity off; that Rigidbody is read, not added,
            // after BulletScript is added.
            p.Bullet = Make("Bullet");
            Add<SphereCollider>(p.Bullet).radius = 0.05f;
            Add<BulletScript>(p.Bullet).GetComponent<Rigidbody>().useGravity = false;

            // Two particle prefabs, one for hits on the map and one for hits on enemies, later
            // handed to Impact.
            p.Impact = Make("Impact");
            Add<ParticleSystem>(p.Impact);
            p.ImpactEnemy = Make("ImpactEnemy");
            Add<ParticleSystem>(p.ImpactEnemy);

            // Order matters: Robot reads p.Bullet and p.RobotRifle, and HeavyBot reads p.Bullet
            // and p.Beam, so each must already be made.
            p.Robot = Robot(p);
            p.Beam = Make("Beam");
            Make("Cyl1", p.Beam.transform);
            Make("Cyl2", p.Beam.transform);
            p.HeavyBot = HeavyBot(p);
            p.Spaceship = Make("Spaceship");
            Add<Animator>(p.Spaceship);
            Add<Anim_SpaceShip>(p.Spaceship);
            p.Drone = Drone(p);

            // Kept inactive as a template; its material is dark red (0.6, 0, 0).
            p.DamagedTriangle = Make("DamagedTriangle");
            p.DamagedTriangle.SetActive(false);
            Add<MeshRenderer>(p.DamagedTriangle);
            Add<DamagedTriangle>(p.DamagedTriangle).ColorMaterial = new Material(new Shader("UI")) { color = new Color(0.6f, 0, 0) };

            // Inactive template; Name is child 0 and Points child 1, the indices Program reads
            // from each ranking line.
            p.ScoreLine = Make("ScoreLine");
            p.ScoreLine.SetActive(false);
            Label("Name", p.ScoreLine.transform);
            Label("Points", p.ScoreLine.transform);
            Add<ScoreLine>(p.ScoreLine);

            // The child order is what Program indexes: 0 Background, 1 Buttons, 2 Ladder, 3 Score.
            // So GetChild(3).GetChild(0) is ScorePanel with Accuracy at 1 and Score at 2, and the
            // LadderPanel's child 1 is the Status label.
            p.EndGameUI = Make("EndGameUI");
            Make("Background", p.EndGameUI.transform);
            Make("Buttons", p.EndGameUI.transform);
            GameObject ladder = Make("LadderPanel", Make("Ladder", p.EndGameUI.transform).transform);
            Label("Title", ladder.transform, "Ranking");
            Label("Status", ladder.transform, "Sending your score...");
            GameObject score = Make("ScorePanel", Make("Score", p.EndGameUI.transform).transform);
            Label("Title", score.transform, "Mission complete");
            Label("Accuracy", score.transform);
            Label("Score", score.transform);
            return null;
        });
        return p;
    }

    /// <summary>
    /// Each upgrade is a trigger sphere with a TakePos child; its WeaponsUpgrades gets the slot
    /// type, the part and the stat.
    /// </summary>
    static GameObject Upgrade(string name, ADDSTYPE type, ADDSOBJECT obj, float stat)
    {
        GameObject go = Make(name);
        GameObject takePos = Make("TakePos", go.transform);
        Add<SphereCollider>(go).isTrigger = true;
        Add<WeaponsUpgrades>(go).Set("mType", type).Set("mObj", obj).Set("stat", stat).Set("takePos", takePos.transform);
        return go;
    }

    /// <summary>
    /// Children are made in a fixed order: TakePos, ShootBeg, Canvas or Pellets, PS, then
    /// UpgradePos; the third one is named by weapon type.
    /// </summary>
    static GameObject Firearm<T>(string name, WeaponsType type, FireWeapons.ShootingType mode, float rate, int magazine, float damage) where T : FireWeapons
    {
        GameObject go = Make(name);
        Make("TakePos", go.transform);
        // The muzzle effect sits 0.05 up and 0.15 forward of the weapon's origin.
        Add<ParticleSystem>(Make("ShootBeg", go.transform, new Vector3(0, 0.05f, 0.15f)));
        GameObject third = Make(typeof(T) == typeof(Shotgun) ? "Pellets" : "Canvas", go.transform);
        // Only shotguns get five Pellet children under Pellets.
        if (typeof(T) == typeof(Shotgun))
            for (int i = 0; i < 5; i++) Make("Pellet" + i, third.transform);
        Add<ParticleSystem>(Make("PS", go.transform));
        GameObject slots = Make("UpgradePos", go.transform);
        // A 0.15 m trigger sphere for grabbing plus a solid 0.05 by 0.15 by 0.25 box.
        var sphere = Add<SphereCollider>(go);
        sphere.isTrigger = true;
        sphere.radius = 0.15f;
        Add<BoxCollider>(go).size = new Vector3(0.05f, 0.15f, 0.25f);
        Add<Animator>(go);
        Add<LineRenderer>(go).enabled = false;
        Add<FX>(go);
        // The magazine starts full, since loadercurrent is set to the same value as loadermax.
        T weapon = Add<T>(go);
        weapon.Set("firerate", rate).Set("loadermax", magazine).Set("loadercurrent", magazine).Set("Shootingtype", mode)
            .Set("Damage", damage).Set("Type", type);
        // The Rigidbody is read, not added, so one must be on the object after the components
        // above are added.
        go.GetComponent<Rigidbody>().isKinematic = true;
        // One UpgradesRacks per slot type, each child named after its enum value and pointing back
        // at this weapon.
        foreach (ADDSTYPE slot in new[] { ADDSTYPE.SIGHT, ADDSTYPE.SIDE, ADDSTYPE.CANNONEND, ADDSTYPE.MAGS })
            Add<UpgradesRacks>(Make(slot.ToString(), slots.transform)).Set("type", slot).weapon = weapon;
        // Shotguns have no Canvas child, so only the other firearms get an ammo label (Balles) and
        // the PistolCanvasUpdater that is handed it.
        if (typeof(T) != typeof(Shotgun))
            Add<PistolCanvasUpdater>(go).Set("BallesRestante", Label("Balles", third.transform));
        return go;
    }

    /// <summary>
    /// A skinned renderer with placeholder material, plus a dissolve manager given a blank shader
    /// and texture.
    /// </summary>
    static GameObject Skin(Transform parent)
    {
        GameObject skin = Make("Skin", parent);
        Add<SkinnedMeshRenderer>(skin).sharedMaterial = Mat();
        Add<RobotDisappearShaderManager>(skin).Set("dissolveshader", new Shader("Dissolve")).Set("emissTex", new Texture());
        return skin;
    }

    /// <summary>A robot's body: kinematic while it is animated, standing on a solid box under its feet.</summary>
    static void Feet(GameObject go, float width)
    {
        // The box is width by 0.2 by width, centered 0.1 up, so it spans from the object's origin
        // to 0.2 above it and the robot stands on its origin.
        var feet = Add<BoxCollider>(go);
        feet.size = new Vector3(width, 0.2f, width);
        feet.center = new Vector3(0, 0.1f, 0);
        Add<Rigidbody>(go).isKinematic = true;
    }

    static GameObject Robot(Prefabs p)
    {
        // The root and the torso are on the Enemy layer; Program's Shoot aims at the child found
        // by the name Torso.
        GameObject go = Make("Robot", null, default, Enemy);
        Make("GrabPos", go.transform);
        // The hand at (0.3, 1.2, 0.3) is where the robot's rifle is held (EquippingHand below).
        GameObject hand = Make("Hand", go.transform, new Vector3(0.3f, 1.2f, 0.3f));
        GameObject torso = Make("Torso", go.transform, new Vector3(0, 1.1f, 0), Enemy);
        Make("TorsoTakePos", torso.transform);
        Skin(torso.transform);
        // The torso has a trigger sphere and a solid 0.5 by 1.2 by 0.3 box, plus a kinematic
        // Rigidbody and a joint.
        Add<SphereCollider>(torso).isTrigger = true;
        Add<BoxCollider>(torso).size = new Vector3(0.5f, 1.2f, 0.3f);
        Add<CharacterJoint>(torso);
        var body = Add<Rigidbody>(torso);
        body.isKinematic = true;

        // The root's trigger sphere is centered 1 m up.
        var grab = Add<SphereCollider>(go);
        grab.isTrigger = true;
        grab.center = new Vector3(0, 1, 0);
        Feet(go, 0.4f);
        Add<NavMeshAgent>(go);
        Add<Animator>(go);
        Add<RobotLive>(go);
        Add<AudioSource>(go).clip = Clip("RobotDeath", 1);
        // Part and robot are linked both ways. rootrigid reads the Rigidbody that Feet added, so
        // this must come after the Feet call.
        PhysicsWeapon part = Add<PhysicsWeapon>(torso);
        RobotsWeapons robot = Add<RobotsWeapons>(go);
        part.Set("WeaponsRagDoll", robot).Set("rigids", new List<Rigidbody>());
        robot.Set("parts", new List<PhysicsWeapon> { part }).Set("rootrigid", go.GetComponent<Rigidbody>()).Set("RigidsnotWeapons", new List<Rigidbody>());
        // The Int fields are positions in the States array set below (move 0, shoot 1, wait 2);
        // for example StateShoot's StateMoveInt 0 goes back to move, so reordering the array
        // changes every transition.
        StateMove move = Add<StateMove>(go).Set("StateShootInt", 1).Set("StateWaitInt", 2);
        StateShoot shoot = Add<StateShoot>(go).Set("Bullet", p.Bullet).Set("StateMoveInt", 0);
        StateWait wait = Add<StateWait>(go).Set("StateShootInt", 1).Set("StateMoveInt", 0);
        // The raycast mask is player or map, 4608, so sight checks can hit the player's head and
        // body and the ground.
        StateMachineAI ai = Add<StateMachineAI>(go).Set("States", new State[] { move, shoot, wait })
            .Set("EquippedWeapon", new[] { p.RobotRifle }).Set("EquippingHand", hand)
            .Set("RaycastCollide", (LayerMask)((1 << PlayerLayer) | (1 << Map)));
        // Eyes 1.6 m above the root; rotation speed 5, against 90 for the heavy bot.
        ai.HeadOffset = new Vector3(0, 1.6f, 0);
        ai.RotationSpeed = 5;
        return go;
    }

    static GameObject HeavyBot(Prefabs p)
    {
        // The Muzzle is 1 m above Top, which is 1.2 m above the root, so it sits 2.2 m up;
        // Euler(-90, 0, 0) turns its forward axis to point straight up.
        GameObject go = Make("HeavyBot", null, default, Enemy);
        GameObject top = Make("Top", go.transform, new Vector3(0, 1.2f, 0));
        GameObject muzzle = Make("Muzzle", top.transform, new Vector3(0, 1, 0));
        muzzle.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        // The Core, 1.5 m up with a 1 m box on the Enemy layer, is the only entry in WeakPoints.
        GameObject core = Make("Core", go.transform, new Vector3(0, 1.5f, 0), Enemy);
        Add<BoxCollider>(core).size = new Vector3(1, 1, 1);
        GameObject leg = Make("Leg", go.transform, new Vector3(0, 0.5f, 0), Enemy);
        Skin(leg.transform);
        // Unlike the robot, whose part has an empty rigid list, the leg's part lists the leg's own
        // Rigidbody.
        var legBody = Add<Rigidbody>(leg);
        legBody.isKinematic = true;
        Add<CharacterJoint>(leg);
        Feet(go, 1);
        Add<NavMeshAgent>(go);
        Add<Animator>(go);
        Add<RobotLive>(go);
        HeavyParts part = Add<HeavyParts>(leg);
        HeavyBots heavy = Add<HeavyBots>(go);
        part.Set("WeaponsRagDoll", heavy).Set("rigids", new List<Rigidbody> { legBody });
        // rootrigid is the Rigidbody that Feet added just above.
        heavy.Set("parts", new List<HeavyParts> { part }).Set("rootrigid", go.GetComponent<Rigidbody>())
            .Set("RigidsnotWeapons", new List<Rigidbody>()).Set("WeakPoints", new List<GameObject> { core });
        LayerMask sight = (1 << PlayerLayer) | (1 << Map);
        // State positions are move 0, shoot 1, ray 2, so StateRayInt 2 points at the ray state and
        // each state's StateMoveInt 0 returns to moving.
        StateMoveHeavy move = Add<StateMoveHeavy>(go).Set("LockingTime", 2f).Set("MaxMoveDistance", 8f).Set("MinNewDestDistance", 3f)
            .Set("StateShootInt", 1).Set("StateRayInt", 2);
        // All three states are given the same Top, the part that carries the muzzle.
        move.TopSection = top;
        StateShootHeavy shoot = Add<StateShootHeavy>(go).Set("StateMoveInt", 0).Set("ShootTransform", muzzle.transform)
            .Set("LockingTime", 1f).Set("ChargingTime", 0.5f).Set("Bullet", p.Bullet);
        shoot.TopSection = top;
        StateRay ray = Add<StateRay>(go).Set("StateMoveInt", 0).Set("ShootTransform", muzzle.transform).Set("Beam", p.Beam)
            .Set("RayCollision", sight);
        ray.TopSection = top;
        // No weapon is given to this machine (HasWeapon false); it shoots from its own muzzle.
        StateMachineAI ai = Add<StateMachineAI>(go).Set("States", new State[] { move, shoot, ray }).Set("HasWeapon", false)
            .Set("RaycastCollide", sight);
        ai.HeadOffset = new Vector3(0, 2.5f, 0);
        ai.RotationSpeed = 90;
        return go;
    }

    static GameObject Drone(Prefabs p)
    {
        // RShoot and LShoot are made in that order, so GetChild(0) and GetChild(1) below return
        // them; they sit 0.2 m either side and 1 m ahead of the turret.
        GameObject go = Make("Drone", null, default, Enemy);
        GameObject turret = Make("RotationShoot", go.transform);
        Make("RShoot", turret.transform, new Vector3(0.2f, 0, 1));
        Make("LShoot", turret.transform, new Vector3(-0.2f, 0, 1));
        Add<SphereCollider>(go).radius = 0.4f;
        // Kinematic and without gravity, so physics neither moves it nor makes it fall.
        var body = Add<Rigidbody>(go);
        body.isKinematic = true;
        body.useGravity = false;
        // Munition is the shared bullet prefab; speed is 2.
        Add<IA_Drone>(go).Set("RotationShoot", turret.transform).Set("RShoot", turret.transform.GetChild(0))
            .Set("LShoot", turret.transform.GetChild(1)).Set("Munition", p.Bullet).Set("speedDrone", 2f);
        Add<Vie_Drone>(go);
        // The propeller is a child with its own animation component.
        Add<Anim_Drone>(Make("Propeller", go.transform));
        return go;
    }

    // ---------------------------------------------------------------- the player's rig

    public class Rig
    {
        /// <summary>
        /// Body is only set by BuildMonde1; rigs from the menu and end level leave it null.
        /// </summary>
        public GameObject Root, Head, TrackingSpace, RackSpace, Body;
        public HandsWeapon Left, Right;
    }

    /// <summary>
    /// Each hand has a 0.1 m sphere, an Animator, a TakenPos child and three 0.02 m finger triggers
    /// named after the hand (e.g. RightHandAnchorIndex), all 0.05 forward; fingers[0..2] map to
    /// index, thumb and hand.
    /// </summary>
    static HandsWeapon Hand(string name, Transform parent, Vector3 local, OVRInput.Controller controller, Transform head)
    {
        GameObject go = Make(name, parent, local);
        Add<SphereCollider>(go).radius = 0.1f;
        Add<Animator>(go);
        GameObject taken = Make("TakenPos", go.transform);
        var fingers = new Collider[3];
        string[] names = { "Index", "Thumb", "Palm" };
        for (int i = 0; i < 3; i++)
        {
            SphereCollider c = Add<SphereCollider>(Make(name + names[i], go.transform, new Vector3(0, 0, 0.05f)));
            c.radius = 0.02f;
            c.isTrigger = true;
            fingers[i] = c;
        }
        HandsWeapon hands = Add<HandsWeapon>(go).Set("Head", head).Set("TakenPos", taken.transform).Set("index", fingers[0])
            .Set("thumb", fingers[1]).Set("hand", fingers[2]).Set("animatorhands", go.GetComponent<Animator>());
        // The controller is set directly on the field, not through Set.
        hands.controller = controller;
        // global:: is needed because inside Scenes the bare name Hand binds to this static method,
        // not to the Hand type.
        Add<global::Hand>(go).Set("m_controller", controller).Set("GomiScript", hands);
        return hands;
    }

    public static Rig BuildRig(bool menu)
    {
        // The root has an AudioSource; everything else hangs below it.
        var rig = new Rig { Root = Make("OVRPlayer&Racks(NEW)") };
        Add<AudioSource>(rig.Root);
        // The rig's root is at the player's waist (a teleport puts it 0.8 above the floor); the tracking space is the floor.
        rig.TrackingSpace = Make("TrackingSpace", rig.Root.transform, new Vector3(0, -0.8f, 0));
        // Eyes 1.7 above the tracking space, which is 0.8 below the root, so with the root at y
        // 0.8 the floor is at 0 and the eyes at 1.7; the MainCamera tag is what Camera.main looks
        // for.
        rig.Head = Make("CenterEyeAnchor", rig.TrackingSpace.transform, new Vector3(0, 1.7f, 0));
        rig.Head.tag = "MainCamera";
        Add<Camera>(rig.Head);
        // Both hands start at hip height (1.2 above the floor), 0.25 to the side and 0.3 forward;
        // Program puts the right hand back at that local position after taking the pistol.
        rig.Left = Hand("LeftHandAnchor", rig.TrackingSpace.transform, new Vector3(-0.25f, 1.2f, 0.3f), OVRInput.Controller.LTouch, rig.Head.transform);
        rig.Right = Hand("RightHandAnchor", rig.TrackingSpace.transform, new Vector3(0.25f, 1.2f, 0.3f), OVRInput.Controller.RTouch, rig.Head.transform);
        // The cross links need both hands made first.
        rig.Left.Set("otherhand", rig.Right);
        rig.Right.Set("otherhand", rig.Left);
        // RackSpace sits at the root, the waist, and is given the head to read.
        rig.RackSpace = Make("RackSpace", rig.Root.transform);
        Add<RackSpacePlayer>(rig.RackSpace).Set("head", rig.Head.transform);
        Add<Player>(rig.Root).Set("HandLeft", rig.Left).Set("HandRight", rig.Right).Set("RackSpace", rig.RackSpace);
        // Only menu rigs get lasers: both hands get HandsMenu, but only the right's starts active.
        // The right listens to the secondary index trigger and the left to the primary, and Click
        // in Program presses the right one.
        if (menu)
        {
            foreach (HandsWeapon h in new[] { rig.Left, rig.Right })
            {
                HandsMenu laser = Add<HandsMenu>(h.gameObject).Set("laserActivated", h == rig.Right);
                laser.controller = h.controller;
                laser.m_button = h == rig.Right ? OVRInput.Button.SecondaryIndexTrigger : OVRInput.Button.PrimaryIndexTrigger;
                laser.LineRendererHand = prefabs.LaserMaterial;
            }
        }
        return rig;
    }

    // ---------------------------------------------------------------- Menu

    public static void BuildMenu()
    {
        // The score client and the menu managers are made first, each on its own object.
        Add<APIClient>(Make("APIClient"));
        GameObject managers = Make("Managers");
        Add<ObjectivesManager>(managers);
        Add<MissionsManager>(managers);
        Add<StatisticsManager>(managers);
        Add<SettingsManager>(managers);
        Add<WeaponsManager>(managers);
        Add<EventSystem>(Make("EventSystem"));

        GameObject sound = Make("SoundManager");
        Add<AudioSource>(sound);
        // Four songs, each a 4 s intro and an 8 s loop of silence.
        var album = new List<Music>();
        foreach (string title in new[] { "Neon_Alley", "First_Contact", "Rampage", "Big_Fish" })
        {
            // The true argument lets Activator use a non-public parameterless constructor.
            var music = (Music)Activator.CreateInstance(typeof(Music), true);
            music.intro = Clip(title + "_intro", 4);
            music.loop = Clip(title + "_loop", 8);
            album.Add(music);
        }
        Add<SoundManager>(sound).album = album.ToArray();

        // On the wall at the player's left, reading along world z: MP3Translator moves the copies
        // along world z and puts a wrapped copy back at world z = width / 7.5.
        GameObject translate = Make("TranslateController", null, new Vector3(-1.5f, 2.2f, 0));
        translate.transform.rotation = Quaternion.Euler(0, -90, 0);
        // Program prints the text of child 0 of this object, so Title1 must stay first.
        Label("Title1", translate.transform);
        Label("Title2", translate.transform);
        // Translation speed 0.01.
        Add<MP3Translator>(translate).Set("VitesseTranslate", 0.01f);

        // The root at y 0.8 puts the tracking space, and so the floor, at y 0.
        Rig rig = BuildRig(true);
        rig.Root.transform.position = new Vector3(0, 0.8f, 0);

        // The menu's controller is added last, so the other menu scripts start before it hides their groups.
        GameObject canvas = Make("Canvas", null, new Vector3(0, 0, 2));
        // The button lambdas capture the variable pc, not its value, so they call the controller
        // assigned at the end of this method.
        PCButtonsScript pc = null;
        Transform c = canvas.transform;

        GameObject main = Make("Main", c);
        // MissionsButton is the name Program clicks; the buttons sit in a row 0.4 apart at height
        // 1.6.
        Button("MissionsButton", main.transform, new Vector3(-0.6f, 1.6f, 0), () => pc.ChooseMissions());
        Button("WeaponsButton", main.transform, new Vector3(-0.2f, 1.6f, 0), () => pc.Weapons());
        Button("ExtraButton", main.transform, new Vector3(0.2f, 1.6f, 0), () => pc.Extra());
        Button("QuitButton", main.transform, new Vector3(0.6f, 1.6f, 0), () => pc.Quit());
        Button("PreviousSongButton", main.transform, new Vector3(-0.2f, 1.9f, 0), () => pc.PreviousSong());
        Button("NextSongButton", main.transform, new Vector3(0.2f, 1.9f, 0), () => pc.NextSong());

        // GameObject.Find skips inactive objects, so Program waits for Find("Missions") to return
        // null, the point at which this group has been hidden.
        GameObject missions = Make("Missions", c);
        for (int i = 1; i <= 3; i++)
        {
            // The copy gives each lambda its own number; the for variable i is one shared variable
            // and would read 4 once the loop ends. The x positions come out as -0.4, 0 and 0.4 for
            // missions 1 to 3.
            int n = i;
            Button("Mission" + i, missions.transform, new Vector3(-0.8f + 0.4f * i, 1.3f, 0), () => pc.LoadLevel(n));
        }
        Button("MissionsBack", missions.transform, new Vector3(0, 1.0f, 0), () => pc.Back());
        // The filler sits on the group that holds the three mission buttons.
        Add<MenuMissionFiller>(missions);

        GameObject extras = Make("Extras", c);
        GameObject ranking = Make("RankingGroup", extras.transform);
        GameObject columns = Make("Columns", ranking.transform);
        // Five labels in column order: ranks, a separator, names, a separator, scores.
        foreach (string col in new[] { "Ranks", "Sep1", "Names", "Sep2", "Scores" }) Label(col, columns.transform);
        Make("StatGroup", extras.transform);
        Button("Rankings", extras.transform, new Vector3(-0.3f, 1.9f, 0), () => pc.Ranking());
        Button("Stats", extras.transform, new Vector3(0.3f, 1.9f, 0), () => pc.Statistics());
        Button("ExtrasBack", extras.transform, new Vector3(0, 1.0f, 0), () => pc.Back());

        GameObject weapons = Make("Weapons", c);
        Button("LeftWeaponButton", weapons.transform, new Vector3(-0.3f, 1.6f, 0), () => pc.UpdateLeftWeapon());
        Button("RightWeaponButton", weapons.transform, new Vector3(0.3f, 1.6f, 0), () => pc.UpdateRightWeapon());
        Button("SaveListButton", weapons.transform, new Vector3(0, 1.3f, 0), () => pc.OpenSaveList());
        Button("WeaponsBack", weapons.transform, new Vector3(0, 1.0f, 0), () => pc.Back());
        Make("SaveList", c);
        Button("PlayButton", c, new Vector3(-0.2f, 2.2f, 0), () => pc.ResumeMusic());
        Button("PauseButton", c, new Vector3(0.2f, 2.2f, 0), () => pc.PauseMusic());
        Button("MenuButton", c, new Vector3(0.9f, 2.2f, 0), () => pc.BackToMenu());

        // Two weapon slots float in front of the player, 0.2 either side; the chooser offers the
        // pistol and the SMG.
        GameObject flying = Make("FlyingWeapons", rig.TrackingSpace.transform, new Vector3(0, 1.2f, 0.6f));
        Make("Slot0", flying.transform, new Vector3(-0.2f, 0, 0));
        Make("Slot1", flying.transform, new Vector3(0.2f, 0, 0));
        WeaponGotChosen chooser = Add<WeaponGotChosen>(flying).Set("Weapons", new[] { prefabs.Pistol, prefabs.SMG });

        GameObject upgrades = Make("WeaponUpgrades", rig.TrackingSpace.transform, new Vector3(0, 1.0f, 0.6f));
        // One inactive slot per upgrade, 0.1 apart from x -0.45, so the ten upgrades reach 0.45.
        for (int i = 0; i < prefabs.Upgrades.Length; i++)
            Make("UpgradeSlot" + i, upgrades.transform, new Vector3(-0.45f + 0.1f * i, 0, 0)).SetActive(false);
        AddGotChosen upgradeChooser = Add<AddGotChosen>(upgrades).Set("ADDS", prefabs.Upgrades);

        GameObject stats = Make("WeaponStats", c);
        Make("StatsTitle", stats.transform);
        Button("ValidateButton", stats.transform, new Vector3(-0.3f, 0.7f, 0), () => pc.ValidateWeapon());
        GameObject infos = Make("Infos", stats.transform);
        GameObject icons = Make("Icons", infos.transform);
        // Four icon images, one per weapon family.
        foreach (string icon in new[] { "Rifle", "Pistol", "SMG", "Shotgun" }) Picture(icon, icons.transform);
        Add<ShowWeaponInfos>(infos).Set("refIconGroup", icons).Set("Name", Label("Name", infos.transform))
            .Set("FireRate", Label("FireRate", infos.transform)).Set("ShotType", Label("ShotType", infos.transform))
            .Set("Magazine", Label("Magazine", infos.transform));
        Button("ReleaseButton", stats.transform, new Vector3(0, 0.7f, 0), () => pc.ReleasedWeapon());
        Button("BackFromWeaponsButton", stats.transform, new Vector3(0.3f, 0.7f, 0), () => pc.BackFromWeaponSelection());

        GameObject objectives = Make("Objectives", c);
        // Three objectives, each with Name, How and a Star whose sprite is named FullStar; the
        // filler is given an EmptyStar sprite.
        for (int i = 0; i < 3; i++)
        {
            GameObject o = Make("Objective" + i, objectives.transform);
            Label("Name", o.transform);
            Label("How", o.transform);
            Picture("Star", o.transform).sprite = new Sprite { name = "FullStar" };
        }
        Add<ObjectivesFiller>(objectives).Set("emptyStar", new Sprite { name = "EmptyStar" });

        // Made last, as the comment above explains; the two choosers were made before it and only
        // now get it as refCanvas.
        pc = Add<PCButtonsScript>(Make("MenuController"));
        chooser.Set("refCanvas", pc);
        upgradeChooser.Set("refCanvas", pc);
    }

    // ---------------------------------------------------------------- Monde1

    public static Rig MissionRig { get; private set; }

    /// <summary>
    /// Builds the mission scene around the three MissionStarts, in an order the scripts rely on as
    /// the comments below say.
    /// </summary>
    public static void BuildMonde1()
    {
        // Holders near mission 1's start, made before the rig and their items after it, so a hand
        // sees a held item between the holder racking it and the item settling again. A settling
        // item needs its holder to have a parent.
        Vector3 near = MissionStarts[0];
        // The holster is 0.2 above a wall object 2 m right of the start, so it has the parent a
        // settling item needs.
        GameObject holster = Make("Holster", Make("HolsterWall", null, near + new Vector3(2, 0, 0)).transform, new Vector3(0, 0.2f, 0));
        Add<SphereCollider>(holster).isTrigger = true;
        Add<Rack>(holster);
        // The stand is a trigger box 2 m left of the start, with one RackByAdds child per slot
        // type and an UpgradeGrabber.
        GameObject stand = Make("UpgradeStand", null, near + new Vector3(-2, 0.2f, 0));
        Add<BoxCollider>(stand).isTrigger = true;
        foreach (ADDSTYPE type in new[] { ADDSTYPE.SIGHT, ADDSTYPE.SIDE, ADDSTYPE.CANNONEND, ADDSTYPE.MAGS })
            Add<RackByAdds>(Make(type + "Rack", stand.transform)).Set("type", type);
        Add<UpgradeGrabber>(stand);
        // The pedestal's katana is made after the rig, as the comment above requires.
        GameObject pedestal = Make("Pedestal", Make("PedestalBase", null, near + new Vector3(-2, 0, 2)).transform, new Vector3(0, 0.2f, 0));
        Add<RackByTakable>(pedestal);
        GameObject track = Make("Track");
        var trackPoints = new List<GameObject>();
        for (int i = 0; i < 4; i++)
            trackPoints.Add(Make("Waypoint" + i, track.transform, near + new Vector3(i % 3 == 0 ? -6 : 6, -0.8f, i < 2 ? 12 : 20)));
        Add<WaypointTracks>(track).Set("PointPath", trackPoints.ToArray());

        // Kept in MissionRig so Program can take the rig's hands and root after the load.
        Rig rig = MissionRig = BuildRig(false);
        UnityEngine.Object.Instantiate(prefabs.Katana, pedestal.transform);
        Transform head = rig.Head.transform;
        // The head is on the Player layer with a 0.15 m sphere, so enemy sight rays, which include
        // that layer, can hit it.
        rig.Head.layer = PlayerLayer;
        Add<SphereCollider>(rig.Head).radius = 0.15f;
        Add<PostEffectMainCam>(rig.Head).Set("Post_Outline", new Shader("Post_Outline")).Set("DrawSimple", new Shader("DrawSimple"));

        // The body sits 0.05 above the root on the Player layer, as a 0.3 by 1.7 capsule; its
        // DetectBulletCollide is what Program reads to tell whether the player died.
        rig.Body = Make("Body", rig.Root.transform, new Vector3(0, 0.05f, 0), PlayerLayer);
        var capsule = Add<CapsuleCollider>(rig.Body);
        capsule.radius = 0.3f;
        capsule.height = 1.7f;
        DetectBulletCollide life = Add<DetectBulletCollide>(rig.Body);

        // The weapon prefabs and the upgrade list are given to the rack space, on whose racks the
        // weapons are put.
        Add<InitWeaponsOnRack>(rig.RackSpace).Set("katana", prefabs.Katana).Set("pistol", prefabs.Pistol).Set("ar", prefabs.AR)
            .Set("smg", prefabs.SMG).Set("shotgun", prefabs.Shotgun).Set("ADDS", prefabs.Upgrades);
        var racks = new Dictionary<string, GameObject>();
        // Three racks: left and right 0.3 to each side of the waist, the katana 0.3 up and 0.25
        // back. Program takes RackRight's child 0 as the pistol, and the reload HUD finds racks by
        // "Rack" plus side.
        foreach (var (name, local) in new[] { ("RackLeft", new Vector3(-0.3f, 0, 0)), ("RackRight", new Vector3(0.3f, 0, 0)), ("RackKatana", new Vector3(0, 0.3f, -0.25f)) })
        {
            racks[name] = Make(name, rig.RackSpace.transform, local);
            // Each rack reloads in 10 s and is handed the rack-space script made by BuildRig.
            Add<PlayerRacks>(racks[name]).Set("ReloadTime", 10f).Set("Rackspace", rig.RackSpace.GetComponent<RackSpacePlayer>());
        }

        // Teleport: the arc, its target and effects, and the six fade images in front of the eyes.
        GameObject arc = Make("LineRend_Tp");
        // The arc starts hidden; the target and the two effects are found by their names.
        Add<LineRenderer>(arc).enabled = false;
        Make("Target_Tp");
        Add<ParticleSystem>(Make("FxTeleport"));
        Add<ParticleSystem>(Make("FxDirectionTp"));
        GameObject fade = Make("Fade", head);
        // Six fade images under the head, named "Fond noir (0)" to "(5)".
        for (int i = 0; i < 6; i++) Picture("Fond noir (" + i + ")", fade.transform);
        // Teleport is on the right hand; LineRend is given the rig root to move and two
        // half-second silent clips.
        Add<LineRend>(rig.Right.gameObject).player = rig.Root;
        rig.Right.GetComponent<LineRend>().tpIn = Clip("tpIn", 0.5f);
        rig.Right.GetComponent<LineRend>().tpOut = Clip("tpOut", 0.5f);

        // HUD
        GameObject hud = Make("HUD", head, new Vector3(0, 0, 1));
        // The HUD hangs 1 m in front of the eyes; the Hour component is on its label.
        Add<Hour>(Label("Hour", hud.transform).gameObject);
        GameObject turn = Make("TurnHint");
        Picture("Arrow", turn.transform);
        Picture("Frame", turn.transform);
        Label("Hint", turn.transform, "Turn around");
        // The turn hint is a free object, not under the head; its script is given the tracking
        // space.
        Add<TurnScript>(turn).Set("trackingSpace", rig.TrackingSpace);
        GameObject iconsAnchor = Make("IconAnchor", rig.RackSpace.transform);
        GameObject icons = Make("PCIcons", rig.RackSpace.transform, new Vector3(0, 1, 0.5f));
        // The icon group and its anchor hang from the rack space, that is from the waist.
        Add<PCScript>(Make("PC", rig.RackSpace.transform)).Set("Icons", icons).Set("IconAncre", iconsAnchor);
        // Turned half a turn about the view axis: DamagedTriangle negates the marker's x and y.
        GameObject hexagon = Make("Hexagon", head);
        hexagon.transform.localRotation = Quaternion.Euler(0, 0, 180);
        // The controller is given the DamagedTriangle component of the inactive prefab.
        Add<HexagonController>(hexagon).Set("DamagedTrianglePrefab", prefabs.DamagedTriangle.GetComponent<DamagedTriangle>());

        GameObject mult = Make("Multiplier", hud.transform);
        // The multiplier's count, "x" text, background and fill are all children of the Multiplier
        // object.
        Add<UIMultiplier>(mult).Set("multiplierText", Label("Count", mult.transform)).Set("XText", Label("X", mult.transform, "x"))
            .Set("multiplierBackground", Picture("Background", mult.transform)).Set("multiplierFill", Picture("Fill", mult.transform));
        var reloads = new List<GameObject>();
        // Left is made first, so reloads[0] is left and reloads[1] right, as refLeft and refRight
        // use below; each side gets eight animated images.
        foreach (string side in new[] { "Left", "Right" })
        {
            GameObject ui = Make("WeaponReload" + side, hud.transform);
            var images = new List<GameObject>();
            for (int i = 0; i < 8; i++)
            {
                Image im = Picture("Reload" + i, ui.transform);
                Add<Animator>(im.gameObject);
                images.Add(im.gameObject);
            }
            Add<UIWeaponReload>(ui).Set("tabWeapons", images.ToArray()).Rack = racks["Rack" + side];
            reloads.Add(ui);
        }
        // The katana reload has an animated Scale child plus background and fill images, and is
        // tied to RackKatana.
        GameObject katanaUi = Make("KatanaReload", hud.transform);
        Add<Animator>(Make("Scale", katanaUi.transform));
        Add<UIKatanaReload>(katanaUi).Set("backgroundImage", Picture("Background", katanaUi.transform))
            .Set("reloadImage", Picture("Fill", katanaUi.transform)).Set("KatanaRack", racks["RackKatana"]);

        // The retry and menu buttons are made while their screen is active and then hidden; Find
        // cannot see them until the screen is shown again.
        GameObject gameOverScreen = Make("GameOverScreen", head, new Vector3(0, 0, 1.5f));
        GameOverCanvas gameOver = Add<GameOverCanvas>(Make("GameOver", hud.transform));
        Button("RetryButton", gameOverScreen.transform, new Vector3(-0.3f, 0, 0), gameOver.ReloadScene);
        Button("GameOverMenuButton", gameOverScreen.transform, new Vector3(0.3f, 0, 0), gameOver.GoBackMenu);
        gameOverScreen.SetActive(false);
        // The game-over script is given every HUD part, the death detector, both hands and the
        // shared laser material.
        gameOver.Set("refMult", mult).Set("refKatana", katanaUi).Set("refLeft", reloads[0]).Set("refRight", reloads[1])
            .Set("refGameOver", gameOverScreen).Set("refDeath", life).Set("refRightHand", rig.Right.gameObject)
            .Set("refLeftHand", rig.Left.gameObject).Set("LineRendererMat2", prefabs.LaserMaterial);
        Add<EventSystem>(Make("EventSystem"));

        // Impacts is given both impact prefabs.
        Add<Impact>(Make("Impacts")).Set("ImpactPrefab", prefabs.Impact).Set("ImpactEnemyPrefab", prefabs.ImpactEnemy);

        // The tutorial text is the first child of Tuto, the object the Animator and tutoObject
        // use; IngameController is given the TutoScript.
        GameObject tuto = Make("Tuto", head, new Vector3(0, -0.3f, 1));
        Label("TutoText", tuto.transform);
        Add<Animator>(tuto.transform.GetChild(0).gameObject);
        TutoScript tt = Add<TutoScript>(tuto).Set("tutoObject", tuto.transform.GetChild(0).gameObject);
        Add<IngameController>(Make("IngameController")).Set("tt", tt);

        // The mission's opening: from the player's start a few steps along the mission's path.
        GameObject cinematic = Make("Cinematic");
        // Two stops, at the start and 3 m further along z, each with a 1 s timer.
        var stops = new DeplacementPlayer.POS_PLAYER[2];
        // activeMission is read when the scene is built and clamped to 1..3, so 0 gives
        // MissionStarts[0] and 5 gives MissionStarts[2].
        Vector3 from = MissionStarts[Math.Clamp(MissionsManager.activeMission, 1, 3) - 1];
        for (int i = 0; i < 2; i++)
            stops[i] = new DeplacementPlayer.POS_PLAYER { Objet = Make("CinematicPoint" + i, cinematic.transform, from + new Vector3(0, 0, 3 * i)), timer = 1 };
        // The opening moves the rig root and fades with an image under the head;
        // lacementCinematique is set after Positions.
        DeplacementPlayer opening = Add<DeplacementPlayer>(cinematic).Set("Player", rig.Root).Set("ImageFondu", Picture("Fondu", head));
        opening.Positions = stops;
        opening.lacementCinematique = true;

        // The three missions' grounds, navmeshes, checkpoints and enemy spawners.
        GameObject paths = Make("Paths");
        // Grounds and navmeshes are built for all three missions, whichever one is active.
        for (int m = 1; m <= 3; m++)
        {
            Vector3 start = MissionStarts[m - 1];
            Vector3 floor = start + new Vector3(0, -0.8f, 0);
            // The ground is 60 by 1 by 80, centered 0.5 below the floor and 20 ahead, so its top
            // face is the floor; the walkable navmesh box covers the same span at floor height.
            GameObject ground = Make("Ground" + m, null, floor + new Vector3(0, -0.5f, 20), Map);
            Add<BoxCollider>(ground).size = new Vector3(60, 1, 80);
            NavMesh.AddWalkableBox(floor + new Vector3(0, 0, 20), new Vector3(60, 1, 80));

            GameObject path = Make("Path" + m, paths.transform);
            var points = new List<PathAndZone>();
            for (int k = 1; k <= 2; k++)
            {
                // Checkpoints sit 7 and 14 ahead with zone 10m + k (11 and 12 for mission 1, 31
                // and 32 for mission 3), and the spawner for each has the same zone. Each
                // checkpoint gets its own material, so coloring one does not change the others.
                GameObject point = Make("Checkpoint" + m + "_" + k, path.transform, floor + new Vector3(0, 0, 7 * k));
                Add<MeshRenderer>(point).sharedMaterial = Mat();
                Make("Objectif", point.transform);
                points.Add(new PathAndZone(point, 10 * m + k));
                // Spawners go 4 to the left for k 1 and 4 to the right for k 2, at z 15 and 22,
                // turned 180 degrees to face back toward the start; each spawns robots only.
                GameObject spawner = Make("Spawner" + m + "_" + k, null, floor + new Vector3(k == 1 ? -4 : 4, 0, 7 * k + 8));
                spawner.transform.rotation = Quaternion.Euler(0, 180, 0);
                Add<EnemySpawner>(spawner).Set("Zone", 10 * m + k).Set("Enemies", new[] { prefabs.Robot });
            }
            // A landing point 30 ahead per mission, but only mission 3 has a boss (HasBoss).
            GameObject landing = Make("BossLanding" + m, null, floor + new Vector3(0, 0, 30));
            Add<CheckpointPath>(path).Set("Path", points.ToArray()).Set("MissionNumber", m)
                .Set("HasBoss", m == 3).Set("Boss", prefabs.HeavyBot).Set("BossLandingPosition", landing.transform)
                .Set("Spaceship", prefabs.Spaceship);
        }
        // Set on the prefab's component, so heavy bots made from it afterwards carry it; the point
        // equals mission 3's landing, start plus (0, -0.8, 30).
        prefabs.HeavyBot.GetComponent<StateMoveHeavy>().SpawnPosition = MissionStarts[2] + new Vector3(0, -0.8f, 30);

        // A drone patrolling away from the paths.
        GameObject drone = Instantiate(prefabs.Drone, MissionStarts[0] + new Vector3(20, 4, 40));
        // Three patrol points 4 up, at x 20, 24 and 28 and z 40, 43, 40 from mission 1's start;
        // they are set on the drone instance, not the prefab.
        var passages = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            GameObject pass = Make("DronePoint" + i, null, MissionStarts[0] + new Vector3(20 + 4 * i, 4, 40 + 3 * (i % 2)));
            Add<MeshRenderer>(pass);
            passages.Add(pass);
        }
        drone.GetComponent<IA_Drone>().Passage = passages.ToArray();

        // The shutters and the drawer each have an animated parent and a trigger child, child 0,
        // that gets the script.
        GameObject shutters = Make("Shutters", null, MissionStarts[0] + new Vector3(1, 1.2f, 1));
        Add<Animator>(shutters);
        Add<BoxCollider>(Make("Volet", shutters.transform)).isTrigger = true;
        shutters.transform.GetChild(0).gameObject.AddComponent<VoletsScript>();
        GameObject drawer = Make("Drawer", null, MissionStarts[0] + new Vector3(-1, 1.2f, 1));
        Add<Animator>(drawer);
        Add<BoxCollider>(Make("Rangement", drawer.transform)).isTrigger = true;
        drawer.transform.GetChild(0).gameObject.AddComponent<RangementsScript>();
        // A walker with a 0.3 s step clip, and a weapon display 3 m from the start.
        GameObject walker = Make("Walker", null, MissionStarts[0] + new Vector3(-3, 0, 3));
        Add<AudioSource>(walker).clip = Clip("Step", 0.3f);
        Add<Sounds>(walker);
        Add<RackRotation>(Make("WeaponDisplay", null, MissionStarts[0] + new Vector3(3, 1, 3)));
    }

    /// <summary>
    /// Identity rotation; this name hides Object.Instantiate inside Scenes, which is why the katana
    /// line spells out UnityEngine.Object.
    /// </summary>
    static GameObject Instantiate(GameObject prefab, Vector3 at) => UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);

    // ---------------------------------------------------------------- Monde1_Background

    public static void BuildBackground()
    {
        // A directional sun tilted 50 degrees down and a 15 m point lamp 4 up and 5 ahead of
        // mission 1's start.
        GameObject sun = Make("Sun");
        sun.transform.rotation = Quaternion.Euler(50, 30, 0);
        Light light = Add<Light>(sun);
        light.type = LightType.Directional;
        GameObject lamp = Make("Lamp", null, MissionStarts[0] + new Vector3(0, 4, 5));
        Add<Light>(lamp).range = 15;
        // Two probes with default coefficients; RepairProbes is given an ambient color and both
        // lights.
        var probes = new LightProbes { positions = new[] { MissionStarts[0], MissionStarts[0] + new Vector3(0, 2, 10) } };
        probes.bakedProbes = new UnityEngine.Rendering.SphericalHarmonicsL2[2];
        LightmapSettings.lightProbes = probes;
        RepairProbes repair = Add<RepairProbes>(Make("Probes"));
        repair.m_Ambient = new Color(0.2f, 0.2f, 0.25f);
        repair.m_Lights = new[] { light, lamp.GetComponent<Light>() };
    }

    // ---------------------------------------------------------------- Monde1_EndLevel

    public static void BuildEndLevel()
    {
        // The end level has a menu rig, so the right hand's laser can press the three buttons;
        // Program finds the UI by the "(Clone)" name Unity gives an instantiated copy.
        Add<APIClient>(Make("APIClient"));
        Rig rig = BuildRig(true);
        Add<EventSystem>(Make("EventSystem"));
        Add<EndGameController>(Make("EndGame")).Set("EndGameUIPrefab", prefabs.EndGameUI).Set("ScoreLinePrefab", prefabs.ScoreLine);
        // The three buttons hang 2 m ahead at height 1.2, 0.4 apart, and are bound to the two
        // scripts on the same object.
        GameObject buttons = Make("EndButtons", null, new Vector3(0, 0, 2));
        EndLevelButtons end = Add<EndLevelButtons>(buttons);
        ReturnToHub hub = Add<ReturnToHub>(buttons);
        Button("BackToAppartButton", buttons.transform, new Vector3(-0.4f, 1.2f, 0), end.BackToAppart);
        Button("RestartButton", buttons.transform, new Vector3(0, 1.2f, 0), end.RestartLevel);
        Button("HubButton", buttons.transform, new Vector3(0.4f, 1.2f, 0), hub.BackToMenu);
    }
}
