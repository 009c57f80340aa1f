/// <summary>
/// Un QTE de cinematique, lu depuis "delai,duree,x,y" : le bouton est affiche en (x,y) de delai a
/// delai + duree secondes apres l'arrivee de l'ecran.
/// </summary>
public class QTE
{
	public float _DELAY;
	public float _DURATION;
	public float _X;
	public float _Y;
	public bool tapped;

	public QTE(string s)
	{
		string[] champs = s.Split(","[0]);
		_DELAY = float.Parse(champs[0]);
		_DURATION = float.Parse(champs[1]);
		_X = float.Parse(champs[2]);
		_Y = float.Parse(champs[3]);
	}
}
