/*
 * Runs queued steps on a full-screen black Image one after another. Each public builder enqueues
 * an IEnumerator and returns the same Fader, so calls can chain. The first enqueue starts a single
 * Executer coroutine, which yields each step in turn until the queue is empty. Steps added while
 * it runs join the same queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Voile noir plein ecran. Les etapes (fondus, pauses, coroutines) s'enchainent l'une apres
/// l'autre : Fader.Instance.FadeIn(2f).Pause(0.5f).StartCoroutine(this, X()).FadeOut(2f).
/// </summary>
public class Fader : MonoBehaviour
{
	private static Fader instance;

	private Queue<IEnumerator> etapes = new Queue<IEnumerator>();
	/// <summary>
	/// True while Executer runs; it makes sure only one runner drains the queue.
	/// </summary>
	private bool enCours;

	public static Fader Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("Fader");
				Image voile = go.AddComponent<Image>();
				voile.color = new Color(0f, 0f, 0f, 0f);
				RectTransform rt = go.GetComponent<RectTransform>();
				if (rt != null)
				{
					rt.anchorMin = Vector2.zero;
					rt.anchorMax = Vector2.one;
				}
				instance = go.AddComponent<Fader>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Vers le noir.
	/// </summary>
	public Fader FadeIn(float secondes)
	{
		return Ajouter(Fondu(1f, secondes));
	}

	/// <summary>
	/// Vers le transparent.
	/// </summary>
	public Fader FadeOut(float secondes)
	{
		return Ajouter(Fondu(0f, secondes));
	}

	public Fader Pause(float secondes)
	{
		return Ajouter(Attendre(secondes));
	}

	/// <summary>
	/// La routine est lancee sur owner quand son tour vient, et la suite attend qu'elle finisse.
	/// </summary>
	public Fader StartCoroutine(MonoBehaviour owner, IEnumerator routine)
	{
		return Ajouter(Lancer(owner, routine));
	}

	public void SetAlpha(float alpha)
	{
		Image voile = GetComponent<Image>();
		Color couleur = voile.color;
		couleur.a = alpha;
		voile.color = couleur;
	}

	private Fader Ajouter(IEnumerator etape)
	{
		etapes.Enqueue(etape);
		if (!enCours)
		{
			enCours = true;
			// This calls MonoBehaviour's own StartCoroutine, not the chaining overload declared
			// above.
			base.StartCoroutine(Executer());
		}
		return this;
	}

	private IEnumerator Executer()
	{
		while (etapes.Count > 0)
		{
			// Yielding an IEnumerator runs it as a nested coroutine and waits for it to finish
			// before the next step.
			yield return etapes.Dequeue();
		}
		// Reset so that the next Ajouter starts a new runner.
		enCours = false;
	}

	private IEnumerator Fondu(float cible, float secondes)
	{
		// The fade starts from the current alpha. For example, at alpha 0.4, FadeIn(2) goes from
		// 0.4 to 1 over 2 seconds.
		float depart = GetComponent<Image>().color.a;
		float ecoule = 0f;
		while (ecoule < secondes)
		{
			ecoule += Time.deltaTime;
			SetAlpha(Mathf.Lerp(depart, cible, ecoule / secondes));
			yield return null;
		}
		// Sets the exact target at the end. With zero seconds the loop is skipped and the alpha
		// jumps straight to it.
		SetAlpha(cible);
	}

	private IEnumerator Attendre(float secondes)
	{
		yield return new WaitForSeconds(secondes);
	}

	private IEnumerator Lancer(MonoBehaviour owner, IEnumerator routine)
	{
		if (owner == null)
		{
			// With no owner, the routine runs nested inside the Fader's own coroutine.
			yield return routine;
		}
		else
		{
			yield return owner.StartCoroutine(routine);
		}
	}
}
