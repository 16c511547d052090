using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Combo counter with a base of 10. Every 10 points is one multiplier step, shown as the number,
/// and the remainder is shown as the fill.
/// </summary>
public class UIMultiplier : MonoBehaviour
{
    [SerializeField]
    private Text multiplierText;
    [SerializeField]
    private Text XText;
    [SerializeField]
    private Image multiplierBackground;
    [SerializeField]
    private Image multiplierFill;

    public static UIMultiplier Instance = null;

    int comboCount;
    float timerCombo;
    Color appearColor;
    Color textAppearColor;
    Color disappearColor;

    bool appearing;

    int killPerCompleteFill = 10;

    private void Start () {
        // Keeps the first instance. Any later copy destroys its own GameObject.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;

       multiplierText.text = 1.ToString();
        multiplierFill.fillAmount = 0.0f;
        // The base of 10 shows multiplier 1 with an empty fill.
        comboCount = 10;
        textAppearColor = XText.color;
        appearColor = multiplierBackground.color;
        disappearColor = appearColor;
        disappearColor.a = 0.0f;
    }

    private void Update()
    {
        // Si le timer s'incrémente de 3 (+Time.deltaTime) sans réinitialisation (décompte de 2 à 0)
        // On enlève un combo
        // A noter que la réinitialisation du compteur timerCombo est effectué dans tous les "increaseCombo()"
        timerCombo += Time.deltaTime;
        // After 3 s without an increase, one point is removed. decreaseCombo sets the timer back
        // to 2, so later drops come about every second. Getting back to 10 hides the widget.
        if (timerCombo > 3 && decreaseCombo())
        {
            appearing = false;
        }

        // A comboCount of 37 shows multiplier 3 with the fill at 0.7.
        multiplierFill.fillAmount = (float)(comboCount % killPerCompleteFill) / killPerCompleteFill;
        multiplierText.text = (comboCount / killPerCompleteFill).ToString();

        lerpAppearDisappear(multiplierBackground, multiplierFill);
    }

//Incremente combo de 1, et remet timerCombo à 0, ce qui correspond à un nouveau tir, ou un adversaire tué
    private bool increaseCombo()
    {
        comboCount++;
        timerCombo = 0;
        // Only the first rise above the base shows the widget.
        if(comboCount == 11)
        {
            appearing = true;
            return true;
        }
        return false;
    }

//Timer a 2 pour ne pas decrease deux fois de suite
    private bool decreaseCombo()
    {
        timerCombo = 2;
        if (comboCount > 10)
        {
            comboCount--;
            if(comboCount == 10)
            {
                return true;   
            }
        }
        return false;
    }

    //Appelé quand un enemi est tué par le joueur
    public void updatePlayerKills()
    {
        increaseCombo();
        increaseCombo();
        // A kill adds 2 combo points, then scores 1 + combo × 20, truncated. A combo of 20 gives
        // 401.
        GlobalController.Score += (int)(1 + ((comboCount / 10f) * 200));
    }
     //Appelé quand le joueur tire, et dam == dégats X score/tire
    public void updatePlayerShoot(int dam)
    {
        increaseCombo();
        // A shot scores 1 + combo × dam × 2.5, truncated. A combo of 10 with dam 4 gives 101.
        GlobalController.Score += (int)(1 + ((comboCount / 10f) * dam * 25));
    }

//Fonction pour apparition progressive du background + remplissage
    private void lerpAppearDisappear(Image _imageBack, Image _imageFront)
    {
        if (appearing)
        {
            _imageBack.gameObject.SetActive(true);
            _imageFront.gameObject.SetActive(true);
            XText.gameObject.SetActive(true);
            multiplierText.gameObject.SetActive(true);
            _imageBack.color = Color.Lerp(_imageBack.color, appearColor, 0.1f);
            _imageFront.color = Color.Lerp(_imageFront.color, appearColor, 0.1f);
            XText.color = Color.Lerp(XText.color, textAppearColor, 0.1f);
            multiplierText.color = Color.Lerp(multiplierText.color, textAppearColor, 0.1f);
        }
        else if (!appearing)
        {
            _imageBack.color = Color.Lerp(_imageBack.color, disappearColor, 0.1f);
            _imageFront.color = Color.Lerp(_imageFront.color, disappearColor, 0.1f);
            XText.color = Color.Lerp(XText.color, disappearColor, 0.1f);
            multiplierText.color = Color.Lerp(multiplierText.color, disappearColor, 0.1f);
            // Approximate Color equality lets the fade finish, and then all four elements are
            // hidden.
            if (_imageBack.color == disappearColor)
            {
                _imageBack.gameObject.SetActive(false);
                _imageFront.gameObject.SetActive(false);
                XText.gameObject.SetActive(false);
                multiplierText.gameObject.SetActive(false);
            }
        }
    }
}
