using UnityEngine;

/// <summary>
/// Deplace localPosition de From (cache) a To (visible) en Duration secondes, dans un sens ou
/// dans l'autre, en repartant de la ou il en est.
/// </summary>
public class TweenUIPosition : MonoBehaviour
{
	public Vector3 From;
	public Vector3 To;
	public float Duration = 0.3f;

	// 0 = From, 1 = To.
	private float progression;
	// +1 vers To, -1 vers From, 0 a l'arret.
	private int sens;
	private bool versTo;

	public void PlayForward()
	{
		versTo = true;
		sens = 1;
	}

	public void PlayReverse()
	{
		versTo = false;
		sens = -1;
	}

	public void PlayToggle()
	{
		if (versTo)
		{
			PlayReverse();
		}
		else
		{
			PlayForward();
		}
	}

	void Update()
	{
		if (sens == 0)
		{
			return;
		}

		float pas = Duration > 0 ? Time.deltaTime / Duration : 1f;
		progression = Mathf.Clamp01(progression + sens * pas);
		transform.localPosition = Vector3.Lerp(From, To, progression);

		if ((sens > 0 && progression >= 1f) || (sens < 0 && progression <= 0f))
		{
			sens = 0;
		}
	}
}
