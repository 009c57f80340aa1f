/*
 * Open writes each tier's amount and the translated ENERGIE word into Pack<i>/Text, skipping
 * missing labels, then slides the panel in and registers Close with BackButton; Close slides it
 * out and unregisters, and Buy purchases inAppRoot + "energie" + index.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banque d'energie : un bouton "Pack&lt;i&gt;" par palier de Config.BanquePalierEnergie.
/// </summary>
public class BanquePopup : MonoBehaviour
{
	private bool ouvert;

	public void Open()
	{
		int[] paliers = Config.GetInstance().BanquePalierEnergie;
		if (paliers != null)
		{
			for (int i = 0; i < paliers.Length; i++)
			{
				Transform label = transform.Find("Pack" + i + "/Text");
				if (label != null)
				{
					label.GetComponent<Text>().text = paliers[i] + " " + i18n.GetInstance().getTranslation("ENERGIE");
				}
			}
		}

		GetComponent<TweenUIPosition>().PlayForward();
		// The flag keeps a second Open from registering Close twice.
		if (!ouvert)
		{
			BackButton.GetInstance().Register(Close);
		}
		ouvert = true;
	}

	public void Buy(int pack)
	{
		Banque.purchase(Config.GetInstance().inAppRoot + "energie" + pack);
	}

	public void Close()
	{
		GetComponent<TweenUIPosition>().PlayReverse();
		BackButton.GetInstance().Unregister(Close);
		ouvert = false;
	}
}
