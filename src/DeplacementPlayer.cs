using UnityEngine;
using UnityEngine.UI;

public class DeplacementPlayer : MonoBehaviour
{
    [SerializeField] GameObject Player;
    [SerializeField] Image ImageFondu;

    public bool lacementCinematique;
    public POS_PLAYER[] Positions; //Liste des positions ou se transporte le joueur pendant la courbe du transport
    int i;
    Color tmpColor;

    [System.Serializable]
    public struct POS_PLAYER
    {
        public GameObject Objet;
        public float timer;
        public float timeBlackScreen;
    }
    // Start is called before the first frame update
    void Start()
    {
        tmpColor = ImageFondu.color;
        tmpColor.a = 0f;
        ImageFondu.color = tmpColor; //Image noir de fondu

        //Le temps minimum du fondu noir est de 1sec
        for (int i = 0; i < Positions.Length; i++)
        {
            // Alpha rises by deltaTime each frame, so reaching full black takes one second; a
            // shorter black screen would cut the fade short.
            if (Positions[i].timeBlackScreen < 1f)
            {
                Positions[i].timeBlackScreen = 1f;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (lacementCinematique)
        {
            // The first frame of the cinematic teleports to Positions[0] at once, so Positions
            // must not be empty.
            if (i == 0)
            {
                Deplacement(); //Set tranform
                i++;
            }
            else if (i < Positions.Length)
            {
                // Each step waits Positions[i-1].timer, fades for timeBlackScreen, then teleports
                // to Positions[i]. Both values are used up, so the sequence plays only once, and
                // the last entry's timings are never read.
                if (Positions[i - 1].timer <= 0f)
                {
                    if (Positions[i - 1].timeBlackScreen >= 0f)
                    {
                        Positions[i - 1].timeBlackScreen = Positions[i - 1].timeBlackScreen - Time.deltaTime;
                        tmpColor.a = tmpColor.a + Time.deltaTime;
                        ImageFondu.color = tmpColor;
                    } //Ecran noir pendant un temps définie pour faire les changements du joueur
                    else
                    {
                        // The fade is cleared in the same frame as the teleport.
                        tmpColor.a = 0f;
                        ImageFondu.color = tmpColor;
                        Deplacement(); //set Transform
                        i++;
                    }
                }
                else
                {
                    Positions[i - 1].timer = Positions[i - 1].timer - Time.deltaTime;
                }
            }
        }
    }

    void Deplacement()
    {
            Player.transform.position = Positions[i].Objet.transform.position;
            Player.transform.rotation = Positions[i].Objet.transform.rotation;
    }
}
