using UnityEngine;

public class Sounds : MonoBehaviour {

    private void Steps()
    {
        GetComponent<AudioSource>().Play();
    }
}
