/*
 * Moves the camera's orthographic size and position each frame toward the public targets while
 * MustZoom or MustTranslate is set, and clears each flag once its target is reached; Shake adds a
 * short jitter on top. The previous frame's shake offset is removed before moving and a new one is
 * added after, so the jitter never builds up in the real position. GetInstance can create a bare
 * GameObject that has no Camera, so zoom requests on it are dropped.
 */
using UnityEngine;

/// <summary>
/// Effets de la camera principale : zoom (orthographicSize), deplacement vers TranslateFinish,
/// tremblement (message "Shake").
/// </summary>
public class CameraFX : MonoBehaviour
{
	private static CameraFX Instance;

	public float orthographicSize = 5f;
	public bool MustZoom;
	public Vector3 TranslateFinish;
	public bool MustTranslate;

	public float VitesseZoom = 2f;
	public float VitesseTranslation = 4f;
	public float DureeShake = 0.5f;

	private float shakeRestant;
	private float amplitude;
	private Vector3 decalageShake;

	void Awake()
	{
		Instance = this;
	}

	public static CameraFX GetInstance()
	{
		if (Instance == null)
		{
			Instance = new GameObject("CameraFX").AddComponent<CameraFX>();
		}
		return Instance;
	}

	/// <summary>
	/// Un court tremblement dont l'amplitude suit l'intensite.
	/// </summary>
	public void Shake(int intensite)
	{
		shakeRestant = DureeShake;
		// Intensities below 1 are raised to 1, so Shake(0) gives 0.1 and Shake(3) gives 0.3.
		amplitude = 0.1f * Mathf.Max(1, intensite);
	}

	void Update()
	{
		Camera cam = GetComponent<Camera>();
		if (MustZoom)
		{
			if (cam == null)
			{
				// Without a Camera the request is dropped instead of being retried every frame.
				MustZoom = false;
			}
			else
			{
				cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, orthographicSize, VitesseZoom * Time.deltaTime);
				// Once within 0.001 the size is set to the exact target, which ends the zoom.
				if (Mathf.Abs(cam.orthographicSize - orthographicSize) < 0.001f)
				{
					cam.orthographicSize = orthographicSize;
					MustZoom = false;
				}
			}
		}

		// Le tremblement est un decalage retire avant de deplacer la camera et remis apres.
		Vector3 position = transform.localPosition - decalageShake;
		if (MustTranslate)
		{
			// The current z is kept, so only x and y move toward TranslateFinish.
			Vector3 cible = new Vector3(TranslateFinish.x, TranslateFinish.y, position.z);
			position = Vector3.MoveTowards(position, cible, VitesseTranslation * Time.deltaTime);
			if ((position - cible).magnitude < 0.001f)
			{
				position = cible;
				MustTranslate = false;
			}
		}

		decalageShake = Vector3.zero;
		if (shakeRestant > 0)
		{
			shakeRestant -= Time.deltaTime;
			if (shakeRestant > 0)
			{
				// Sine and cosine at different rates make the offset wander in both axes; on the
				// frame the timer runs out, the offset stays zero.
				decalageShake = new Vector3(Mathf.Sin(Time.time * 60f) * amplitude, Mathf.Cos(Time.time * 45f) * amplitude, 0);
			}
		}
		transform.localPosition = position + decalageShake;
	}
}
