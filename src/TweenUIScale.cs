using UnityEngine;

/// <summary>
/// Fait passer localScale de From a To en Duration secondes (par defaut la barre du chrono se vide).
/// </summary>
public class TweenUIScale : MonoBehaviour
{
	public Vector3 From = new Vector3(1f, 1f, 1f);
	public Vector3 To = new Vector3(0f, 1f, 1f);
	public float Duration = 1f;

	private float ecoule;
	private bool enCours;

	public void PlayForward()
	{
		ecoule = 0f;
		enCours = true;
		transform.localScale = From;
	}

	void Update()
	{
		if (!enCours)
		{
			return;
		}

		ecoule += Time.deltaTime;
		float t = Duration > 0 ? Mathf.Clamp01(ecoule / Duration) : 1f;
		transform.localScale = Vector3.Lerp(From, To, t);
		if (t >= 1f)
		{
			enCours = false;
		}
	}
}
