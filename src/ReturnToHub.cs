using UnityEngine;
using UnityEngine.SceneManagement;

public class ReturnToHub : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Reloading the "Menu" scene replaces the current scene, so the menu scripts start fresh.
    /// </summary>
    public void BackToMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
