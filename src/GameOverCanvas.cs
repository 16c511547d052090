/*
 * Switches the scene into a game-over state when a death flag is raised. Each frame, Update polls
 * the flag on refDeath. ShowGameOver hides the gameplay objects, shows the game-over object and
 * gives both hands a HandsMenu, each set up with its own touch controller, index trigger and a
 * shared line material. ReloadScene and GoBackMenu leave the game-over state by loading scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverCanvas : MonoBehaviour
{
    [SerializeField] GameObject refMult;
    [SerializeField] GameObject refKatana;
    [SerializeField] GameObject refLeft;
    [SerializeField] GameObject refRight;
    [SerializeField] GameObject refGameOver;
    [SerializeField] DetectBulletCollide refDeath;
    [SerializeField] GameObject refRightHand;
    [SerializeField] GameObject refLeftHand;
    [SerializeField] Material LineRendererMat2;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The activeSelf check makes ShowGameOver run only once, because ShowGameOver activates
        // refGameOver; without it, a new HandsMenu would be added to each hand every frame.
        if (refDeath.triggerDeath && !refGameOver.activeSelf) { ShowGameOver(); }
    }

    public void ShowGameOver()
    {
        if (refMult.activeSelf) { refMult.SetActive(false); }
        if (refKatana.activeSelf) { refKatana.SetActive(false); }
        if (refLeft.activeSelf) { refLeft.SetActive(false); }
        if (refRight.activeSelf) { refRight.SetActive(false); }
        refGameOver.SetActive(true);

        // AddComponent attaches a new HandsMenu on each call, so its fields have to be set right
        // after it is created.
        HandsMenu handMenu = refLeftHand.AddComponent<HandsMenu>();
        handMenu.controller = OVRInput.Controller.LTouch;
        handMenu.m_button = OVRInput.Button.PrimaryIndexTrigger;
        handMenu.LineRendererHand = LineRendererMat2;

        handMenu = refRightHand.AddComponent<HandsMenu>();
        handMenu.controller = OVRInput.Controller.RTouch;
        handMenu.m_button = OVRInput.Button.SecondaryIndexTrigger;
        handMenu.LineRendererHand = LineRendererMat2;
    }

    public void ReloadScene()
    {
        // A single-mode load replaces every loaded scene, so the additive background scene must be
        // loaded after it or it would be unloaded.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        SceneManager.LoadScene("Monde1_Background", LoadSceneMode.Additive);
    }

    public void GoBackMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
