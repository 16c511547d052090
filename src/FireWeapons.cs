/*
 * Implements a gun that fires by raycast. Attack weighs the firing mode, the ammo and the fire
 * rate, then calls Shoot, which vibrates the holding controller, casts a ray from the ShootBeg
 * child and applies damage or impact effects to what it hits. A one-iteration Timer created in
 * Awake calls StopVibrating, and each shot rearms it. Update must keep ticking that timer. Awake
 * also caches the animator, the particle system and the upgrade rack positions that
 * GetUpgradePosList returns.
 */
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using System.Collections.Generic;


//=======================================
//Class Arme à feu

public class FireWeapons : Weapons
{

    /// <summary>
    /// Autofire fires whenever the fire-rate interval has passed. TriggerOneByOne fires only when
    /// the caller's requested type matches this weapon's mode.
    /// </summary>
    public enum ShootingType
    {
            Autofire,
            TriggerOneByOne
    }
        
    
    [SerializeField]
    public float firerate;
    [SerializeField]
    public float loadermax;
    [SerializeField]
    public float loadercurrent;
    [SerializeField]
    public float lastfire;
    [SerializeField]
    public FX fx;
    [SerializeField]
    public ShootingType Shootingtype;
    [SerializeField]
    public float Damage;
    [SerializeField]
    public float BullletStrenght;
    [SerializeField]
    public WeaponsType Type;

    private List<UpgradesRacks> upgradePos;
    protected Animator anim;
    protected ParticleSystem ps;
    protected Transform canonHole;
    protected Timer timer;

    protected override void Awake()
    {
        base.Awake();
        // The timer is set up for a single iteration whose event is StopVibrating, and
        // ResetVibrationTimer restarts it after every shot.
        timer = new Timer(0.25f);
        timer.SetMaxIterations(1);
        timer.OnEvent = StopVibrating;
        timer.SetEnabled(true);

        // FX is looked up only when none was assigned in the inspector.
        if(fx == null)

            fx = GetComponent<FX>();

        canonHole = transform.Find("ShootBeg");

        anim = GetComponent<Animator>();

        // A child named PS with a ParticleSystem component must exist for this lookup to succeed.
        ps = transform.Find("PS").GetComponent<ParticleSystem>();

        // This is the same lazy fill as GetUpgradePosList, so whichever runs first builds the list
        // and the other reuses it.
        if(upgradePos == null)
        {
            upgradePos = new List<UpgradesRacks>();
            List<UpgradesRacks> upgrades = new List<UpgradesRacks>(transform.Find("UpgradePos").GetComponentsInChildren<UpgradesRacks>());
            foreach (UpgradesRacks allupgrades in upgrades)
            {
                upgradePos.Add(allupgrades);
            }
        }
    }

    void StopVibrating()
    {
        // An amplitude of 0 silences the controller that currently holds the weapon.
        OVRInput.SetControllerVibration(1.0f, 0.0f, this.takenBy);
    }
    protected void ResetVibrationTimer()
    {
        timer.ResetIterations();
        timer.ResetTime();
        timer.SetEnabled(true);
    }

    public override bool Attack(ShootingType type)
    {
        // The switch reads the weapon's own Shootingtype. The type argument matters only in the
        // TriggerOneByOne branch.
        switch (Shootingtype)
        {
            case ShootingType.Autofire:
                if(loadercurrent>0) { 
                    // Any pending Shot trigger is cleared on every autofire call while ammo
                    // remains, even when the interval has not passed.
                    anim.ResetTrigger("Shot");
                    // firerate is a minimum gap in seconds. For example, with firerate 0.1 and
                    // lastfire 5.0, the next shot fires only once Time.time exceeds 5.1.
                    if (lastfire + firerate< Time.time){

                        Shoot();
                        loadercurrent--;
                        lastfire = Time.time;
                        return true;
                    }
                }
            break;
            case ShootingType.TriggerOneByOne:
                // This branch has no fire-rate check, so every matching call with ammo fires, and
                // pacing depends on how often the caller passes TriggerOneByOne.
                if(type == Shootingtype && loadercurrent > 0) {
                    Shoot();
                    loadercurrent--;
                    lastfire = Time.time;
                    return true;
                }
                break;
        }

        return false;
    }

    protected override void Update()
    {
        base.Update();

        timer.Update();

    }
    public void ReloadMax()
    {
        loadercurrent = loadermax;
    }

    protected virtual void Shoot()
    {
        OVRInput.SetControllerVibration(0.75f, 0.5f, this.takenBy);
        ResetVibrationTimer();
        // The shot is counted before the raycast, so Shots includes misses and out-of-range shots.
        GlobalController.Shots++;

        RaycastHit hit;
        Ray ray = new Ray(canonHole.transform.position, canonHole.transform.forward);

        // A 5000 range and a fixed layer mask limit what the ray can hit, and trigger colliders
        // are skipped.
        if (Physics.Raycast(ray, out hit, 5000f, 5120, QueryTriggerInteraction.Ignore))
        {

            fx.Shoot(ray, hit);

            StateMachineAI e = null; Vie_Drone vD = null; OnColliderEnnemi enemi = null; OnHeavyhit onHeavyhit = null;
           
            {


                // The AI is found on the root object, so it is reached even when the ray hits a
                // child part. The other components are read from the hit transform or collider
                // itself.
                e = hit.transform.root.GetComponent<StateMachineAI>();
                vD = hit.transform.GetComponent<Vie_Drone>();
                enemi = hit.transform.GetComponent<OnColliderEnnemi>();
                onHeavyhit = hit.collider.GetComponent<OnHeavyhit>();

                // Targets are checked in priority order: an OnColliderEnnemi part first, then an
                // OnHeavyhit weak point (added by HeavyBots), then a Vie_Drone. Anything else
                // counts as a missed shot.
                if (enemi)
                {
                    enemi.Hit(hit.point, ray.direction, 40f);

                    if(e)
                    {
                        // Damage is truncated to an int, so 12.9 deals 12.
                        e.TakeDamage((int)DamageDeal);
                        Impact.Instance.CreateImpactOnEnemy(hit);
                    }
                }
                else if (onHeavyhit != null)
                {
                    if (e != null)
                    {
                        e.TakeDamage((int)DamageDeal);
                        Impact.Instance.CreateImpactOnEnemy(hit);
                    }
                }
                else if (vD)
                {
                    vD.TakeDamage((int)DamageDeal, ray.direction * 20);
                    Impact.Instance.CreateImpactOnEnemy(hit);
                }
                else
                {
                    Impact.Instance.CreateImpact(hit);
                    GlobalController.MissedShots++;
                }
            }
        }
        else
        {
            // When nothing is hit within range, the effect receives only the ray, and a noise
            // event is added at the weapon's position.
            fx.Shoot(ray);
            IA_Bruit.AddShoot(transform.position, 50);
        }
        

        if (anim)
        {
            anim.SetTrigger("Shot");
        }

        if (ps)
        {
            ps.Emit(1);

        }



    }

    public override void Throw(Vector3 strenght, Vector3 torque)
    {
        // This runs before base.Throw, while takenBy still names the holding hand, because
        // base.Throw resets it to None. Disabling the timer keeps a pending StopVibrating from
        // firing later.
        StopVibrating();
        timer.SetEnabled(false);
        base.Throw(strenght, torque);
    }
    
    /// <summary>
    /// Ammo is stored as a float, so a count of 3 reads as 3f.
    /// </summary>
    public float CurrentLoad { get { return loadercurrent; } }
    public float FireRate { get { return firerate; } }
    public float MaxLoad { get { return loadermax; } }
    public ShootingType ShootingMode { get { return Shootingtype; } }

    protected override float DamageDeal
    {
        get
        {
            return Damage;
        }

        set
        {
            Damage = value;
        }
    }

    /// <summary>
    /// The list is built on first access if Awake has not built it yet.
    /// </summary>
    public List<UpgradesRacks> GetUpgradePosList
    {
        get {
            if (upgradePos == null)
            {
                upgradePos = new List<UpgradesRacks>();
                List<UpgradesRacks> upgrades = new List<UpgradesRacks>(transform.Find("UpgradePos").GetComponentsInChildren<UpgradesRacks>());
                foreach (UpgradesRacks allupgrades in upgrades)
                {
                    upgradePos.Add(allupgrades);
                }
            }
            return upgradePos;
        }
    }

    public override Transform TakenPos
    {
        get
        {
            return takePos;
        }
    }

    public override Collider TakeCollider
    {
        get
        {
            return this.takeCollider;
        }
    }

    public override Rigidbody Rigidbody
    {
        get
        {
            return this.rigid;
        }
    }
}
