using UnityEngine;

/// <summary>
/// Un calque de la scene (fond, personnage, avant-plan) : un SpriteRenderer enfant, et les effets
/// que HistoireGoogleFU lui envoie par SendMessage (FadeIn, FadeOut, Translation), faits avec
/// iTween pour que iTween.Stop() les arrete.
/// </summary>
public class Calque : MonoBehaviour
{
	/// <summary>
	/// L'enfant porte le nom de l'image, par exemple "BG_flou/salon".
	/// </summary>
	public static GameObject AddCalque(GameObject parent, string image, string layer, float x, float y, int order)
	{
		GameObject go = new GameObject(image);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.transform.localScale = Vector3.one;

		SpriteRenderer rendu = go.AddComponent<SpriteRenderer>();
		rendu.sprite = Resources.Load(image, typeof(Sprite)) as Sprite;
		if (rendu.sprite == null)
		{
			Debug.LogWarning("Calque: image introuvable " + image);
		}
		rendu.sortingLayerName = layer;
		rendu.sortingOrder = order;

		go.AddComponent<Calque>();
		return go;
	}

	/// <summary>
	/// Apparition depuis le transparent.
	/// </summary>
	public void FadeIn(float secondes)
	{
		SpriteRenderer rendu = GetComponent<SpriteRenderer>();
		Color couleur = rendu.color;
		couleur.a = 0f;
		rendu.color = couleur;
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", secondes));
	}

	public void FadeOut(float secondes)
	{
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", secondes));
	}

	/// <summary>
	/// e = genre|decalage|secondes|x|y. "horizontal"/"vertical" : arrive de (x,y)+decalage vers
	/// (x,y) ; "horizontalout"/"verticalout" : part de (x,y) vers (x,y)+decalage.
	/// </summary>
	public void Translation(string[] e)
	{
		string genre = e[0];
		float decalage = float.Parse(e[1]);
		float secondes = float.Parse(e[2]);
		float x = float.Parse(e[3]);
		float y = float.Parse(e[4]);

		float departX = x, departY = y, arriveeX = x, arriveeY = y;
		bool entree = true;
		if (genre == "horizontal")
		{
			departX = x + decalage;
		}
		else if (genre == "vertical")
		{
			departY = y + decalage;
		}
		else if (genre == "horizontalout")
		{
			entree = false;
			arriveeX = x + decalage;
		}
		else if (genre == "verticalout")
		{
			entree = false;
			arriveeY = y + decalage;
		}
		else
		{
			Debug.LogWarning("Calque: translation inconnue " + genre);
			return;
		}

		if (entree)
		{
			transform.localPosition = new Vector3(departX, departY, transform.localPosition.z);
		}
		iTween.MoveTo(gameObject, iTween.Hash(
			"x", arriveeX,
			"y", arriveeY,
			"time", secondes,
			"islocal", true,
			"easetype", entree ? iTween.EaseType.easeOutQuad : iTween.EaseType.easeInOutSine));
	}
}
