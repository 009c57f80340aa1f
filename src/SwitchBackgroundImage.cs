using UnityEngine;
using UnityEngine.UI;

public class SwitchBackgroundImage : MonoBehaviour
{
	/// <summary>
	/// Starts false, so the first Toggle applies ChangedImage and ChangedAlpha.
	/// </summary>
	private bool Changed = false;
    public Sprite DefaultImage;
    public Sprite ChangedImage;
    public float DefaultAlpha = 0.5f;
    public float ChangedAlpha = 1f;

    public void Toggle(){
		Image Image = this.GetComponent<UnityEngine.UI.Image>();
        // Color is a struct. The copy is edited and then written back.
        Color color = Image.color;
		if (Changed) {            
            Image.sprite = DefaultImage;
            color.a = DefaultAlpha;
        }
		else
        {
            Image.sprite = ChangedImage;
            color.a = ChangedAlpha;
        }
		Image.color = color;
		Changed = !Changed;
	}
}
