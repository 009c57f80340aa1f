/*
 * Starts an endless, steady spin of this object around z as soon as it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenUIRotate : MonoBehaviour {

    public float speed = 1f;

    void Start() {
	PlayForward();
    }

    public void PlayForward() {
	// RotateBy counts z in whole turns, so a speed of 1 turns the object once per loop.
	iTween.RotateBy(gameObject, iTween.Hash("z", speed, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
    }
}
