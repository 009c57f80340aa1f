using UnityEngine;
using System.Collections;

/// <summary>
/// Fondu d'ouverture depuis le noir, et gestion du voile utilise par Fader.
/// </summary>
public class FadeOut : MonoBehaviour
{
	private static FadeOut Instance;

	public float Duree = 1.5f;

	void Awake()
	{
		Instance = this;
	}

	public static FadeOut GetInstance()
	{
		if (Instance == null)
		{
			Instance = new GameObject("FadeOut").AddComponent<FadeOut>();
		}
		return Instance;
	}

	/// <summary>
	/// L'ecran part du noir et s'eclaircit en Duree secondes.
	/// </summary>
	public IEnumerator Display()
	{
		Fader voile = Fader.Instance;
		voile.SetAlpha(1f);
		float ecoule = 0f;
		while (ecoule < Duree)
		{
			ecoule += Time.deltaTime;
			if (voile == null)
			{
				yield break;
			}
			voile.SetAlpha(1f - ecoule / Duree);
			yield return null;
		}
		if (voile != null)
		{
			voile.SetAlpha(0f);
		}
	}

	/// <summary>
	/// Remet le voile noir (transparent) en place pour que Fader puisse l'assombrir.
	/// </summary>
	public void RestoreFader()
	{
		Fader voile = Fader.Instance;
		voile.gameObject.SetActive(true);
		voile.SetAlpha(0f);
	}

	/// <summary>
	/// Retire le voile ; un prochain Fader.Instance en recree un.
	/// </summary>
	public IEnumerator DestroyFader()
	{
		Destroy(Fader.Instance.gameObject);
		yield return null;
	}
}
