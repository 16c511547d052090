/*
 * Empty component; attaching it adds no behaviour to a GameObject.
 */
using UnityEngine;
using UnityEngine.AI;

public class OnHeavyhit : MonoBehaviour {

}
