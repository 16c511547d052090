using UnityEngine;
using UnityEngine.SceneManagement;

public class EndLevelButtons : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Loads the scene named "Menu".
    /// </summary>
    public void BackToAppart()
    {
        SceneManager.LoadScene("Menu");
    }

    public void RestartLevel()
    {
        GlobalController.ResetScore();
        SceneManager.LoadScene("Monde1");
        SceneManager.LoadScene("Monde1_Background", LoadSceneMode.Additive);
    }
}
