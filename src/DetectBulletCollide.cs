/*
 * Holds the player's health, regenerating it by Regen per second up to 100. It is reduced through
 * the static DamagePlayer, or by 10 on a BulletScript hit, and going below zero sets triggerDeath,
 * which stops regeneration. A hit also reports the shooter's direction relative to the player's
 * facing to HexagonController.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetectBulletCollide : MonoBehaviour {

    static DetectBulletCollide DetBulCol;

    [SerializeField]
    float HPPlayer = 50;
    [SerializeField]
    float Regen = 0.5f;

    public float current;
    public bool triggerDeath;

    UnityEngine.PostProcessing.VignetteModel.Settings set;

	void Start () {

        current = HPPlayer;
        // DamagePlayer acts on whichever instance last ran Start.
        DetBulCol = this;
	}
	
	// Update is called once per frame
	void Update () {

        if (triggerDeath)
        {
            Mathf.Lerp(Time.timeScale, 0, .2f);
        }
        else
        {
            current += Regen * Time.deltaTime;

            // The cap is 100 whatever HPPlayer is; from 50 at 0.5 per second it takes 100 seconds.
            if (current > 100)
            {
                current = 100;
            }
        }

	}

    public static void DamagePlayer(float dam)
    {
        DetBulCol.current -= dam;


        if(DetBulCol.current<0)
        {
            DetBulCol.triggerDeath = true;
        }

    }


    void OnCollisionEnter(Collision collision)
    {
        Vector3 fwdPLayer = this.gameObject.transform.forward;
        Vector3 rightPlayer = this.gameObject.transform.right;

        if (collision.transform.GetComponent<BulletScript>())
        {

            Vector3 shooterPos = -(collision.transform.GetComponent<BulletScript>().shooter.forward);

            float projOnRight=Vector2.Dot(new Vector2(rightPlayer.x, rightPlayer.z),new Vector2(shooterPos.x,shooterPos.z));

            float projOnFront = Vector2.Dot(new Vector2(fwdPLayer.x,fwdPLayer.z),new Vector2(shooterPos.x,shooterPos.z));

            // Acos gives the unsigned angle from facing, and the right projection signs it: a
            // shooter to the right gives 90°, so finalVec is (1, 0).
            float angleRad = Mathf.Acos(projOnFront);
            float angleDeg = angleRad * 180 / Mathf.PI* (projOnRight<0?-1:1);

            Vector2 finalVec = new Vector2(Mathf.Sin(angleDeg / 180 * Mathf.PI), Mathf.Cos(angleDeg / 180 * Mathf.PI));

            HexagonController.DamagedFrom(finalVec,collision.transform.GetComponent<BulletScript>().shooter);

            current -= 10;

            if (current < 0)
            {
                triggerDeath = true;
            }

            
        }
    }

}
