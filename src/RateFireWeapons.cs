/*
 * FireWeapons subclass adding nothing; all firing behaviour comes from FireWeapons.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateFireWeapons : FireWeapons
{
    
}
