using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offre "early bird" : un pack d'energie propose tant que le compte a rebours court. Il court
/// dureeOffre secondes a partir de la premiere fois ou Energie a leve "earlybird_can_see" ; sa
/// fin est gardee dans "earlybird_fin".
/// Enfant "Text" : le pack ; enfant "Timer/Text" : le TimerText qui affiche le temps restant.
/// </summary>
public class Earlybird : MonoBehaviour
{
	public float secondesAvantFin;
	public int dureeOffre = 600;

	private bool ouvert;
	private bool lance;

	void Update()
	{
		if (!lance && MyPlayerPrefs.GetInt("earlybird_can_see", 0) == 1)
		{
			int maintenant = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
			int fin = MyPlayerPrefs.GetInt("earlybird_fin", 0);
			if (fin == 0)
			{
				fin = maintenant + dureeOffre;
				MyPlayerPrefs.SetInt("earlybird_fin", fin);
			}
			secondesAvantFin = Mathf.Max(0, fin - maintenant);
			lance = true;
		}
		if (secondesAvantFin > 0)
		{
			secondesAvantFin = Mathf.Max(0f, secondesAvantFin - Time.deltaTime);
		}
	}

	public void Open()
	{
		Transform pack = transform.Find("Text");
		if (pack != null)
		{
			pack.GetComponent<Text>().text = Config.GetInstance().BanquePalierEnergieEarlybird + " " + i18n.GetInstance().getTranslation("ENERGIE");
		}
		Transform timer = transform.Find("Timer/Text");
		if (timer != null)
		{
			timer.GetComponent<TimerText>().secondesAvantFin = secondesAvantFin;
			timer.parent.gameObject.SetActive(true);
		}
		GetComponent<TweenUIPosition>().PlayForward();
		if (!ouvert)
		{
			BackButton.GetInstance().Register(Close);
		}
		ouvert = true;
	}

	public void Buy()
	{
		Banque.purchase(Config.GetInstance().inAppRoot + "earlybird");
	}

	public void Close()
	{
		GetComponent<TweenUIPosition>().PlayReverse();
		BackButton.GetInstance().Unregister(Close);
		ouvert = false;
	}
}
