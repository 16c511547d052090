using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a fill bar for the katana reload, driven by PlayerRacks.TimeReload.
/// </summary>
public class UIKatanaReload : MonoBehaviour
{
    public float reloadTime;
    float reloadTimePercent;
    float maxReloadTime = 10.0f;

    Animator animChild0;

    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image reloadImage;

    [SerializeField]
    private GameObject KatanaRack;
    PlayerRacks katanaPlayerRack;

    Color appearColor;
    Color disappearColor;

    bool appearing;
    bool isReloaded = true;
    bool scaled = true;

    private void Start()
    {
        appearColor = backgroundImage.color;
        disappearColor = appearColor;
        disappearColor.a = 0.0f;
        animChild0 = transform.GetChild(0).GetComponent<Animator>();
        katanaPlayerRack = KatanaRack.GetComponent<PlayerRacks>();
        maxReloadTime = katanaPlayerRack.maxTimeReload;
    }

    // Update is called once per frame
    void Update()
    {
        updateTimer();
        updateActivesObjects();    
    }

    private void updateTimer()
    {
        // Si le temps de recharge du katana est compris entre 0 et celui du rack
        // On set le compte à rebours pour avoir un effet "visuel" et l'informer que le katana se recharge
        // mais c'est en réalité le compteur "TimeReload" de la classe "PlayerRacks".
        // (reloadTime sert juste à informer le temps restant)
        if (katanaPlayerRack.TimeReload > 0.0f && katanaPlayerRack.TimeReload < maxReloadTime)
        {
            reloadTime = maxReloadTime - katanaPlayerRack.TimeReload;
        }

        reloadTimePercent = reloadTime / maxReloadTime;
    }

    private void updateActivesObjects()
    {   
        // Si le temps de recharge n'est pas fini
        // On affiche le background et le remplissage (en jaune)
        // On allonge progressivement le remplissage jusqu'à ce que ça atteigne le maximum
        if (!isReloaded)
        {
            if (!backgroundImage.gameObject.activeSelf)
            {
                appearing = true;
            }

            reloadImage.fillAmount = reloadTimePercent;

            // Si on atteint un certain temps, on met "fin" au compte à rebours
            // Ensuite, on joue l'animation "appearScale" + le son (voir dans l'editor)
            if (reloadImage.fillAmount >= 0.95f)
            {
                reloadImage.fillAmount = 1.0f;
                isReloaded = true;
                appearing = false;
                animChild0.SetBool("appearBool", true);
            }
        }

        // Marge du début pour ne pas afficher le compte à rebours dès le départ
        if(isReloaded && reloadTimePercent <= 0.3f && reloadTimePercent != 0.0f)
        {
            isReloaded = false;           
        }

        // The end of the scale animation is only checked while the bar is visible.
        if (backgroundImage.gameObject.activeSelf)
        {
            checkEndAnim();
        }

        lerpAppearDisappear(backgroundImage, reloadImage);
    }
    
    // disparition/apparition des 2 "sprites" => le background et le remplissage (le rectangle jaune)
    private void lerpAppearDisappear(Image _imageBack, Image _imageFront)
    {
        if (appearing)
        {
            _imageBack.gameObject.SetActive(true);
            _imageFront.gameObject.SetActive(true);
            _imageBack.color = Color.Lerp(_imageBack.color, appearColor, 0.1f);
            _imageFront.color = Color.Lerp(_imageFront.color, appearColor, 0.1f);
        }
        else if (!appearing && scaled)
        {
            _imageBack.color = Color.Lerp(_imageBack.color, disappearColor, 0.1f);
            _imageFront.color = Color.Lerp(_imageFront.color, disappearColor, 0.1f);

            // Unity's Color equality is approximate, so the repeated Lerp eventually counts as
            // equal and the images are hidden.
            if (_imageBack.color == disappearColor)
            {
                _imageBack.gameObject.SetActive(false);
                _imageFront.gameObject.SetActive(false);
                // Blocks further fade-outs until ScaleAnim finishes again.
                scaled = false;
            }
        }
    }

    // Juste pour éviter de désactiver le background/remplissage pendant "l'appearScale" => note : Pas besoin de désactiver dans le "disappearscale" : Intentionnel
    private void checkEndAnim()
    {
        if (animChild0.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f && !animChild0.IsInTransition(0))
        {
            if (animChild0.GetCurrentAnimatorStateInfo(0).IsName("ScaleAnim"))
            {
                scaled = true;
            }
        }
    }
}
