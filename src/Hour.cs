using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clock label, refreshed every 0.5 s.
/// </summary>
public class Hour : MonoBehaviour
{
	private string sTime;										// Variable pour changer la date affichée
	private string sCompare;									// Comparaison du buffer de date
	private float Timer;										// Variable de temps (pour le lissage d'affichage

	// Use this for initialization, on lance la recupération de l'heure et la date actuelle pour éviter les disfonctionnements
	void Start () 
	{
		Timer = 0.0f;
		sTime = System.DateTime.Now.ToString ("HH:mm:ss");
		GetComponent<Text> ().text = sTime;
		sCompare = string.Empty;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Timer -= Time.deltaTime;

		if (Timer < 0.0f)
		{
			sTime = System.DateTime.Now.ToString ("HH:mm:ss");
			// The text is set only when the string changes, avoiding UI rebuilds on every tick.
			if (sTime != sCompare) 
			{
				sCompare = sTime;
				GetComponent<Text> ().text = sTime;
			}
			// Half a second keeps a one-second display from skipping a second.
			Timer = 0.5f;
		}
	}
}
