/*
 * Drives a hand Animator each frame from Oculus Touch input. The serialized controller picks which
 * hand's sensors are read: analog index and grip triggers set the weights of animator layers 1 and
 * 3, and trigger and thumb touches set bool parameters. After input, a weapon-pose bool is chosen
 * from the name of the weapon held by the HandsWeapon reference, and all five pose bools are
 * cleared when none is held. The Animator is cached in Start and used by every Update.
 */
using UnityEngine;

public class Hand : MonoBehaviour
{

    [SerializeField]
    private OVRInput.Controller m_controller;
    private Animator anim;

    [SerializeField]
    private HandsWeapon GomiScript;

    public OVRInput.Controller Controller
    {
        get
        {
            return m_controller;
        }
    }

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    
    void Update()
    {
        // A controller other than RTouch or LTouch skips input polling, but the weapon check still
        // runs.
        if (m_controller == OVRInput.Controller.RTouch)
        {
            RIndexPush();
            RPoucePush();
            RMajeurPush();
        }
        else if (m_controller == OVRInput.Controller.LTouch)
        {
            LIndexPush();
            LPoucePush();
            LMajeurPush();
        }
        WhichWeaponEquipped();
    }

    void WhichWeaponEquipped()
    {
        // Name checks run in order and the first match wins, so a weapon named "AR_SMG" sets only
        // SMG. Pistol names map to the parameter "Pistolet".
        if (GomiScript.EquippedWeapon != null)
        {
            if (GomiScript.EquippedWeapon.name.Contains("SMG"))
            {
                anim.SetBool("SMG", true);
            }
            else if (GomiScript.EquippedWeapon.name.Contains("Shotgun"))
            {
                anim.SetBool("Shotgun", true);
            }
            else if (GomiScript.EquippedWeapon.name.Contains("AR"))
            {
                anim.SetBool("AR", true);
            }
            else if (GomiScript.EquippedWeapon.name.Contains("Katana"))
            {
                anim.SetBool("Katana", true);
            }
            else if (GomiScript.EquippedWeapon.name.Contains("Pistol"))
            {
                anim.SetBool("Pistolet", true);
            }
        }
        else
        {
            anim.SetBool("Katana", false);
            anim.SetBool("SMG", false);
            anim.SetBool("Shotgun", false);
            anim.SetBool("AR", false);
            anim.SetBool("Pistolet", false);
        }
        
    }

    /// <summary>
    /// Values at or above 0.9 snap up to 1 and others pass through unchanged, so 0.95 gives 1 and
    /// 0.5 gives 0.5; a nearly full pull reaches full layer weight.
    /// </summary>
    float ClampValues(float _retard)
    {
        if (_retard >= 0.9f)
            return 1f;
        return _retard;

        
    }

    void RIndexPush()
    {
        // Any nonzero trigger value sets layer 1's weight. At zero, only the bool is cleared and
        // the layer weight keeps its last value.
        if (OVRInput.Get(OVRInput.RawAxis1D.RIndexTrigger, Controller) != 0)
        {
            anim.SetLayerWeight(1, ClampValues(OVRInput.Get(OVRInput.RawAxis1D.RIndexTrigger, Controller)));
            anim.SetBool("IndexPushed", true);
            
        }
            
        else
            anim.SetBool("IndexPushed", false); 
    }
    void RPoucePush()
    {
        // Any one of the thumb touches sets PoucePushed. A and B are read from
        // OVRInput.Controller.Active, not from this hand's controller.
        if (OVRInput.Get(OVRInput.RawTouch.RThumbRest,Controller))
        {
            anim.SetBool("PoucePushed", true);
        }

        else if (OVRInput.Get(OVRInput.RawTouch.RThumbstick, Controller))
        {
            anim.SetBool("PoucePushed", true);
        }

        else if (OVRInput.Get(OVRInput.RawTouch.A, OVRInput.Controller.Active))
        {
            anim.SetBool("PoucePushed", true);
        }

        else if (OVRInput.Get(OVRInput.RawTouch.B, OVRInput.Controller.Active))
        {
            anim.SetBool("PoucePushed", true);
        }
        else
        {
            anim.SetBool("PoucePushed", false);
        }
    }

    void RMajeurPush()
    {
        // The grip trigger drives layer 3 the same way the index trigger drives layer 1.
        if (OVRInput.Get(OVRInput.RawAxis1D.RHandTrigger, Controller)!= 0)
        {
            anim.SetLayerWeight(3, ClampValues(OVRInput.Get(OVRInput.RawAxis1D.RHandTrigger, Controller)));
            anim.SetBool("MajeurPushed", true);
            
        }
        else
            anim.SetBool("MajeurPushed", false);
    }

    void LIndexPush()
    {
        if (OVRInput.Get(OVRInput.RawAxis1D.LIndexTrigger, Controller) != 0)
        {
            anim.SetLayerWeight(1, ClampValues(OVRInput.Get(OVRInput.RawAxis1D.LIndexTrigger, Controller)));
            anim.SetBool("IndexPushed", true);
        }
        else
            anim.SetBool("IndexPushed", false);
    }
    void LPoucePush()
    {
        // The left thumb checks only the thumb rest and the thumbstick, with no face-button
        // touches.
        if (OVRInput.Get(OVRInput.RawTouch.LThumbRest, Controller))
        {
            anim.SetBool("PoucePushed", true);
        }
        else if (OVRInput.Get(OVRInput.RawTouch.LThumbstick, Controller))
        {
            anim.SetBool("PoucePushed", true);
        }
        else
        {
            anim.SetBool("PoucePushed", false);
        }
    }
    void LMajeurPush()
    {
        if (OVRInput.Get(OVRInput.RawAxis1D.LHandTrigger, Controller) != 0)
        {
            anim.SetLayerWeight(3, ClampValues(OVRInput.Get(OVRInput.RawAxis1D.LHandTrigger, Controller)));
            anim.SetBool("MajeurPushed", true);
        }
        else
            anim.SetBool("MajeurPushed", false);
    }
}
