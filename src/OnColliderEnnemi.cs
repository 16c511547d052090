using UnityEngine;


/// <summary>
/// Hit relay added at runtime to each rigidbody of a PhysicsWeapon; routes hits to the owning
/// weapon, and a hit above BreakForce detaches it.
/// </summary>
public class OnColliderEnnemi : MonoBehaviour {
    public PhysicsWeapon weap;

    private Animator animator;
    private Avatar avatar;
    private AvatarMask mask;

    [SerializeField]
    private Transform rootHuman;
    protected Rigidbody rigid;

    private Timer timer;
    public float RecoverTime;
    public float BreakForce;
    // Use this for initialization
    void Awake() {

        timer = new Timer(RecoverTime);
        rigid = GetComponent<Rigidbody>();
        
        // After a light hit the part is pushed non-kinematic; when the recover timer fires it
        // returns kinematic, so the animation drives it again.
        timer.OnEvent += delegate {
            rigid.isKinematic = true;
        };
        
        
    }
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        timer.Update();
    }
    public virtual void Cut() {

    }
    public virtual void Hit(Collision collision) {
        weap.Hit(collision,rigid);
    }

    /// <summary>
    /// A strength strictly greater than BreakForce cuts the part; equal or lower only pushes it and
    /// restarts recovery.
    /// </summary>
    public virtual void Hit (Collision collision,float strenght) {
        if(strenght > BreakForce)
        {
            weap.Cut(rigid);
        }
        else
        {
            weap.Hit(collision, rigid);
            StartHit();
        }
    }
    public virtual void Hit(Vector3 pos,Vector3 dir, float strenght)
    {
        if (strenght > BreakForce)
        {
            // The impulse is applied before the cut so the freed part flies off in the hit
            // direction.
            weap.Hit(pos, dir.normalized, strenght, rigid);
            weap.Cut(rigid);
        }
        else
        {
            weap.Hit(pos, dir.normalized, strenght, rigid);
            StartHit();
        }
    }
    /// <summary>
    /// One-shot timer of RecoverTime seconds; a new hit restarts it.
    /// </summary>
    void StartHit()
    {
        timer.SetMaxIterations(1);
        timer.SetMaxTime(RecoverTime);
        timer.ResetTime();
        timer.SetEnabled(true);
    }
}
