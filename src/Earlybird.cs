using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offre "early bird" : un pack d'energie propose tant que le compte a rebours court.
/// Enfant "Text" : le pack ; le temps restant est affiche par le TimerText de la fenetre.
/// </summary>
public class Earlybird : MonoBehaviour
{
	public float secondesAvantFin;

	private bool ouvert;

	void Update()
	{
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
