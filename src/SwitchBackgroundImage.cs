/*
 * Toggles an Image between two sprites, each with its own alpha; Changed records which is shown,
 * starting from the default.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchBackgroundImage : MonoBehaviour
{
	private bool Changed = false;
    public Sprite DefaultImage;
    public Sprite ChangedImage;
    public float DefaultAlpha = 0.5f;
    public float ChangedAlpha = 1f;

    public void Toggle(){
		Image image = this.GetComponent<UnityEngine.UI.Image>();
        // Color is a struct, so only the alpha of the copy is changed, then the copy is assigned
        // back.
        Color color = image.color;
		if (Changed) {            
            image.sprite = DefaultImage;
            color.a = DefaultAlpha;
        }
		else
        {
            image.sprite = ChangedImage;
            color.a = ChangedAlpha;
        }
		image.color = color;
		Changed = !Changed;
	}
}
