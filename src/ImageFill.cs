/*
 * FillItStart empties the Image, then Update adds Time.deltaTime / Duration each frame until the
 * Image is full. A Duration of zero or less fills it in a single frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Remplit l'Image (fillAmount de 0 a 1) en Duration secondes.
/// </summary>
public class ImageFill : MonoBehaviour
{
	public float Duration = 1f;

	private bool enCours;

	public void FillItStart()
	{
		GetComponent<Image>().fillAmount = 0f;
		enCours = true;
	}

	void Update()
	{
		if (!enCours)
		{
			return;
		}

		Image image = GetComponent<Image>();
		float pas = Duration > 0 ? Time.deltaTime / Duration : 1f;
		image.fillAmount = Mathf.Min(1f, image.fillAmount + pas);
		if (image.fillAmount >= 1f)
		{
			enCours = false;
		}
	}
}
