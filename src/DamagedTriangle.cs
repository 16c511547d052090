/*
 * Shows a hit indicator near the edge of the player's view, pointing toward where a shot came
 * from. Each frame it compares the shooter's reversed facing with the player's facing on the
 * horizontal plane. It maps that direction to a point on a rectangle border 1.8 wide by 1.25 high
 * at local depth 2, then rotates the indicator by the edge it sits on. While alive it pulses the
 * red channel of ColorMaterial and destroys itself two seconds after being enabled. FromShooter
 * and Player.PlayerTransform must be available while it is enabled.
 */
using UnityEngine;
using System.Collections;

public class DamagedTriangle : MonoBehaviour
{
    // inspector properties
    public Transform FromShooter;

	public Material ColorMaterial;

    // private variables
    Color color = Color.black;

    // Great triangle after shot 
    void OnEnable () {
		// The pulse starts from the material's current color, and the coroutine writes back to
		// ColorMaterial itself.
		color = ColorMaterial.color;
		gameObject.GetComponent<Renderer>().material = ColorMaterial;
        SetDisplayPosition();
        Destroy(gameObject, 2.0f);
        StartCoroutine(ColorChanger());  
	}

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    IEnumerator ColorChanger()                                    // change the color in function of the projectile effect
    {
        bool lowering = false;
        // Red bounces between .6 and 1 in steps of .08, one step per .05 seconds, with an extra
        // .02 second pause at each end. For example, from .96 a step gives 1.04, which is clamped
        // to 1 and reverses the direction.
        while (true) {
            if (lowering) {
                color.r -= .08f;
            } else {
                color.r += .08f;
            }
            if (color.r < .6f) {
                color.r = .6f;
                lowering = false;
                yield return new WaitForSeconds(.02f);

            } else if (color.r > 1.0f) {
                color.r = 1f;
                lowering = true;
                yield return new WaitForSeconds(.02f);
            }
			ColorMaterial.color = color;
            yield return new WaitForSeconds(.05f);
        }
    }

    void Update () {
        SetDisplayPosition();
    }

    void SetDisplayPosition()                                   // set the the position of triangle
    {
        Vector3 forwardVector = Player.PlayerTransform.forward;
        Vector3 rightVector = Player.PlayerTransform.right;
        Vector3 fromShooter = -FromShooter.forward;

        // This is a dot product with the player's right vector, and only its sign is used, to tell
        // whether the shot came from the right or the left.
        float crossForward = Vector2.Dot(new Vector2(rightVector.x, rightVector.z), new Vector2(fromShooter.x, fromShooter.z));
        float dotForward = Vector2.Dot(new Vector2(forwardVector.x, forwardVector.z), new Vector2(fromShooter.x, fromShooter.z));

        float angleForward = Mathf.Acos(dotForward);
        // Gives a signed angle in degrees from the player's forward to the reversed shooter
        // direction: 0 is straight ahead and positive values are to the right.
        float rotationAngle = angleForward * 180 / Mathf.PI * ((crossForward < 0.0f) ? -1 : 1);

        Vector2 direction = new Vector2();
        direction.x = Mathf.Sin(rotationAngle / 180 * Mathf.PI);
        direction.y = Mathf.Cos(rotationAngle / 180 * Mathf.PI);

        Vector2 AffichagePosition = new Vector2 (0.0f, 0.0f);

        // Scales the direction so its larger component becomes ±1, which puts it on a square
        // border. For example, direction (0.8, 0.6) gives (1, 0.75), which becomes (-1.8, -0.9375)
        // after the scaling below.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            // pos 2
            AffichagePosition.x = 1.0f * ((direction.x < 0.0f) ? -1 : 1);
            AffichagePosition.y = (direction.y / direction.x) * ((direction.x < 0.0f) ? -1 : 1); 
        }
        else
        {
            // pos 1
            AffichagePosition.y = 1.0f * ((direction.y < 0.0f) ? -1 : 1);
            AffichagePosition.x = (direction.x/ direction.y) * ((direction.y < 0.0f) ? -1 : 1);
        }

        AffichagePosition.x *= -1.8f;
        AffichagePosition.y *= -1.25f;

        // When the angle or the division yields NaN, the previous position is kept.
        if(!float.IsNaN(AffichagePosition.x) && !float.IsNaN(AffichagePosition.y))
            gameObject.transform.localPosition = new Vector3 (AffichagePosition.x, AffichagePosition.y, 2f);
        
        gameObject.transform.localRotation = Quaternion.identity;

        // Exact comparisons against the values set above identify the edge. At corners the left
        // and right edges take precedence, and the bottom edge keeps the identity rotation.
        if(gameObject.transform.localPosition.x == -1.8f)
        {
            gameObject.transform.Rotate(0f, 0f, -90.0f);
        }
        else if (gameObject.transform.localPosition.x == 1.8f)
        {
            gameObject.transform.Rotate(0f, 0f, 90.0f);
        }
        else if (gameObject.transform.localPosition.y == 1.25f)
        {
            gameObject.transform.Rotate(0.0f, 0.0f, 180.0f);
        }
        else if (gameObject.transform.localPosition.y == -1.25f)
        {
            // No rotation needed
        }
    }
}
