/*
 * Drives thumbstick teleportation for a VR player each frame, unless TpBloque is set. Touching the
 * secondary stick and pushing it past half its travel shows an arc, plays the aim sound and slows
 * time toward 0.2. While the arc is shown, a raycast against layer 12, snapped to the NavMesh,
 * marks the target valid (green) or invalid (red), and the stick direction sets the facing on
 * arrival. Releasing the touch restores time; if the aim was valid, six black images fade in, the
 * player root is moved and turned once they are opaque, and the fade runs back out.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class LineRend : MonoBehaviour
{
    /// <summary>
    /// The Range attribute only limits the inspector; Start overwrites the value with 50.
    /// </summary>
    [Range(10, 100)] public float range_Teleport;

    public bool TpBloque = false;

    public GameObject player;
    /// <summary>
    /// Added to the target's height when moving the player, so the rig lands this far above the
    /// sampled NavMesh point.
    /// </summary>
    public float sizePlayer = 0.8f;

    [HideInInspector] public Vector3 target;

    private Image[] Image_Fondu = new Image[6];
    private LineRenderer LineRenderer;
    private GameObject Target;
    private GameObject FxTp;
    private GameObject FxDirectionTp;

    private GameObject Player;
    private GameObject PlayerForFx;
    /// <summary>
    /// Shared fade colour whose alpha is the fade progress, 0 clear to 1 black, copied to all six
    /// images.
    /// </summary>
    private Color tmpColor;
    /// <summary>
    /// Set by a confirmed valid teleport; while true, GestionFondu fades to black, and clearing it
    /// after the move lets the fade run back out.
    /// </summary>
    private bool AlphaUp;

    /// <summary>
    /// Result of the latest aim trace; it is read only on the frame the touch is released.
    /// </summary>
    private bool canTeleported = false;

    private const float UnFreezPlayerTime = 0.5f;
    private const float SpeedDecreaseAnim = 7.0f;
    /// <summary>
    /// Fade-in runs at 7 * 2 = 14 alpha per second, about 0.07 s to black; fade-out at 7 per second
    /// takes about 0.14 s.
    /// </summary>
    private const float MultiplicateurIncrease = 2.0f;

    /// <summary>
    /// Arrival yaw in degrees, added to the player's rotation on landing; it keeps its last value
    /// while the stick sits under 0.75.
    /// </summary>
    private float arrivedangle = 0;
    private float FxAngle = 0;
    /// <summary>
    /// Time scale used while aiming, stepped down in DrawTeleportation and reset to 1 on release.
    /// </summary>
    private float timerScale = 1.0f;

    public AudioClip tpIn, tpOut;
    /// <summary>
    /// Stops the aim sound from restarting every frame while the stick is held; cleared on release
    /// and during the fade-in.
    /// </summary>
    private bool hasBeenPlayed = false;

    void Start()
    {
        hasBeenPlayed = false;
        range_Teleport = 50;
        LineRenderer = GameObject.Find("LineRend_Tp").GetComponent<LineRenderer>();
        Target = GameObject.Find("Target_Tp");
        FxTp = GameObject.Find("FxTeleport");
        FxDirectionTp = GameObject.Find("FxDirectionTp");

        // All these objects are looked up by exact scene name; if one is renamed, Find returns
        // null and Start throws.
        Player = GameObject.Find("OVRPlayer&Racks(NEW)");
        PlayerForFx = GameObject.Find("RackSpace");

        for (int i = 0; i < 6; ++i)
            Image_Fondu[i] = GameObject.Find("Fond noir (" + i + ")").GetComponent<Image>();
        Target.SetActive(false);


        for (int i = 0; i < 6; ++i)
        {
            tmpColor = Image_Fondu[i].color;
            tmpColor.a = 0;
            Image_Fondu[i].color = tmpColor;
        }
    }
    void Update()
    {
        // While TpBloque is set, none of the steps run, so a running fade pauses and
        // Time.timeScale stays wherever aiming left it.
        if (!TpBloque)
        {
            // The fade runs first, then aiming may enable the line, and the same frame's
            // ActiveTeleportation already acts on that line.
            GestionFondu();
            DrawTeleportation();
            ActiveTeleportation();
        }
    }

    private void GestionFondu()
    {
        if (AlphaUp)
        {
            hasBeenPlayed = false;
            if (tmpColor.a < 1)
            {
                // Uses unscaled time so the fade keeps its speed while aiming has slowed
                // Time.timeScale.
                tmpColor.a += SpeedDecreaseAnim * Time.unscaledDeltaTime * MultiplicateurIncrease * 1.0f;
                for (int i = 0; i < 6; ++i)
                    Image_Fondu[i].color = tmpColor;
            }
            else
            {
                // The move happens only once alpha has reached 1, so the jump is hidden behind the
                // black screen.
                Vector3 position = Target.transform.root.position;
                position.y += sizePlayer;
                Player.transform.root.position = position;

                // New yaw is the current local yaw plus arrivedangle: 30 degrees plus a stick
                // pushed right (90) gives 120.
                Vector3 angle = Player.transform.localRotation.eulerAngles;
                angle += new Vector3(0, arrivedangle, 0);
                Player.transform.root.rotation = Quaternion.Euler(angle);
                player.GetComponent<AudioSource>().clip = tpOut;
                player.GetComponent<AudioSource>().Play();
                AlphaUp = false;
            }
        }
        else if (tmpColor.a > 0)
        {
            tmpColor.a -= SpeedDecreaseAnim * Time.unscaledDeltaTime;
            for (int i = 0; i < 6; ++i)
                Image_Fondu[i].color = tmpColor;
        }
    }

    private void ActiveTeleportation()
    {
        // The stick vector is read every frame and passed on as the arrival direction.
        Vector2 arrivedPosition = OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick, OVRInput.Controller.Active);

        if (LineRenderer.enabled)
        {
            ShootTeleporterFromTargetPosition(transform.position, transform.forward, range_Teleport, arrivedPosition);
            Target.gameObject.SetActive(true);

            // Releasing the touch confirms the aim. The teleport happens only if the last aim was
            // valid; the time scale is restored and the aim sound can play again either way.
            if (!OVRInput.Get(OVRInput.Touch.SecondaryThumbstick, OVRInput.Controller.Active))
            {
                if (canTeleported)
                    AlphaUp = true;
                hasBeenPlayed = false;

                LineRenderer.enabled = false;
                Time.timeScale = 1.0f;
                timerScale = 1.0f;
            }
        }
        else
            Target.gameObject.SetActive(false);
    }

    private void DrawTeleportation()
    {
        // Needs the stick both touched and pushed past 0.5; once the line is on, it stays on until
        // the touch is released, even with the stick back at centre.
        if(OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick, OVRInput.Controller.Active).magnitude > 0.5f && OVRInput.Get(OVRInput.Touch.SecondaryThumbstick, OVRInput.Controller.Active))
        {
            LineRenderer.enabled = true;
            player.GetComponent<AudioSource>().clip = tpIn;
            if (!player.GetComponent<AudioSource>().isPlaying && !hasBeenPlayed)
            {
                player.GetComponent<AudioSource>().Play();
                hasBeenPlayed = true;
            }
            // Drops 1 per real second, so starting from 1 it reaches about 0.2 after roughly 0.8
            // s; the last step can land a little under 0.2.
            if (timerScale > 0.2f)
                  timerScale -= 1.0f * Time.unscaledDeltaTime;
            Time.timeScale = timerScale;
        }
    }

    /// <summary>
    /// Same trace and arc as the four-argument version below, but the raycast has no layer mask and
    /// the arrival angle and its particle rotation are left unchanged.
    /// </summary>
    private void ShootTeleporterFromTargetPosition(Vector3 targetPosition, Vector3 direction, float length)
    {
        NavMeshHit navhit = new NavMeshHit();
        RaycastHit hit;
        
        var endPosition = targetPosition + (length * direction);

      if (Physics.Raycast(targetPosition, direction, out hit, length))
      {
          if (NavMesh.SamplePosition(hit.point, out navhit, 2.0f, -1))
          {
              endPosition = navhit.position;
              canTeleported = true;
              LineRenderer.SetColors(Color.green, Color.green);
              FxTp.GetComponent<ParticleSystem>().startColor = Color.green;
          }
          else
          {
              canTeleported = false;
              LineRenderer.SetColors(Color.red, Color.red);
              FxTp.GetComponent<ParticleSystem>().startColor = Color.red;
              endPosition = hit.point;
          }
      }
      else
      {
          canTeleported = false;
          LineRenderer.SetColors(Color.red, Color.red);
          FxTp.GetComponent<ParticleSystem>().startColor = Color.red;
          endPosition = targetPosition + direction * length;
      }

        // The arc's height is one eighth of the distance from this transform to the end: a 16 m
        // aim raises the control point by 2 m.
        float curveHeight = Vector3.Distance(transform.position, endPosition) / 8.0f;
        Vector3[] positions = new Vector3[21];
        
        for (var i = 0; i < 21; ++i)
        {
            // The control point is the midpoint of start and end raised by curveHeight; sampling t
            // = i/20 over 21 points traces a quadratic Bezier from start to end.
            Vector3 controlePoint = (endPosition - targetPosition) / 2;
            controlePoint += targetPosition + Vector3.up * curveHeight;
            
            var t = i / 20.0f;
            positions[i] = (1.0f - t) * (1.0f - t) * targetPosition + 2.0f * t * (1.0f - t) * controlePoint + t * t * endPosition;
        }
        for (int i = 0; i < 21; ++i)
        {
            LineRenderer.SetPosition(i, positions[i]);
        }
        
        StateMove.ResetDest();
        Target.transform.position = endPosition;
    }
    /// <summary>
    /// The aim step used every frame while the arc is shown; it writes canTeleported, the line
    /// colours and the target position.
    /// </summary>
    private void ShootTeleporterFromTargetPosition(Vector3 targetPosition, Vector3 direction, float length, Vector2 arrivedDirection)
    {
        NavMeshHit navhit = new NavMeshHit();
        RaycastHit hit;

        var endPosition = targetPosition + (length * direction);

        int mask = 1 << 12; //pour la raycast, le layer 12 (map) est le seul visible

        if (Physics.Raycast(targetPosition, direction, out hit, length, mask))
        {
            // A hit counts only if a NavMesh point of any area lies within 2 units of it;
            // otherwise the arc ends at the raw hit point and the aim is invalid.
            if (NavMesh.SamplePosition(hit.point, out navhit, 2.0f, -1))
            {
                endPosition = navhit.position;
                canTeleported = true;
                LineRenderer.SetColors(Color.green, Color.green);
                FxTp.GetComponent<ParticleSystem>().startColor = Color.green;
            }
            else
            {
                canTeleported = false;
                LineRenderer.SetColors(Color.red, Color.red);
                FxTp.GetComponent<ParticleSystem>().startColor = Color.red;
                endPosition = hit.point;
            }
        }
        else
        {
            // With nothing hit on layer 12 within range, the arc ends at full range straight along
            // the aim and the aim is invalid.
            canTeleported = false;
            LineRenderer.SetColors(Color.red, Color.red);
            FxTp.GetComponent<ParticleSystem>().startColor = Color.red;
            endPosition = targetPosition + direction * length;
        }


        float curveHeight = Vector3.Distance(transform.position, endPosition) / 8.0f;
        Vector3[] positions = new Vector3[21];

        for (var i = 0; i < 21; ++i)
        {
            Vector3 controlePoint = (endPosition - targetPosition) / 2;
            controlePoint += targetPosition + Vector3.up * curveHeight;

            var t = i / 20.0f;
            positions[i] = (1.0f - t) * (1.0f - t) * targetPosition + 2.0f * t * (1.0f - t) * controlePoint + t * t * endPosition;
        }
        for (int i = 0; i < 21; ++i)
        {
            LineRenderer.SetPosition(i, positions[i]);
        }

        Target.transform.position = endPosition;
        // Atan2(x, y) measures clockwise from stick-forward: (1, 0) gives 90, (0, -1) gives 180
        // and (-1, 0) gives -90.
        if(arrivedDirection.magnitude > 0.75f)
            arrivedangle = Mathf.Atan2(arrivedDirection.x, arrivedDirection.y) * Mathf.Rad2Deg;
        StateMove.ResetDest();
        // arrivedangle is converted from degrees to radians here before the player's yaw is added.
        FxDirectionTp.GetComponent<ParticleSystem>().startRotation = (arrivedangle * Mathf.PI / 180) + PlayerForFx.transform.rotation.ToEuler().y - 89.6f;
        //Correspond aux degrés, minimum avec la FB droite, 180 avec la BF gauche, 90 avec le F droite et -90 avec F gauche --- On soustrait récupère la rotation y du joueur vu que le Itween se fait sur le transform.position, et pas rotation
    }
}
