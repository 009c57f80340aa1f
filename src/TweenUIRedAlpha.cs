using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Anime l'alpha de l'Image de Origine a Destination ; tant que pingPong est vrai, repart dans
/// l'autre sens a chaque bout.
/// </summary>
public class TweenUIRedAlpha : MonoBehaviour
{
	public float Origine;
	public float Destination = 1f;
	public float Duration = 1f;
	public bool pingPong;

	// 0 = Origine, 1 = Destination.
	private float progression;
	private int sens;

	public void PlayForward()
	{
		progression = 0f;
		sens = 1;
		AppliquerAlpha();
	}

	void Update()
	{
		if (sens == 0)
		{
			return;
		}

		float pas = Duration > 0 ? Time.deltaTime / Duration : 1f;
		progression += sens * pas;
		if (progression >= 1f)
		{
			progression = 1f;
			sens = pingPong ? -1 : 0;
		}
		else if (progression <= 0f)
		{
			progression = 0f;
			sens = pingPong ? 1 : 0;
		}
		AppliquerAlpha();
	}

	void AppliquerAlpha()
	{
		Image image = GetComponent<Image>();
		Color couleur = image.color;
		couleur.a = Mathf.Lerp(Origine, Destination, progression);
		image.color = couleur;
	}
}
