using UnityEngine;

/// <summary>
/// Tours de mini-jeu du joueur, gardes dans les preferences.
/// </summary>
public class MiniGame
{
	private static MiniGame Instance;

	public int turnNumber;

	private MiniGame()
	{
		turnNumber = MyPlayerPrefs.GetInt("minigame_turns", 0);
	}

	public static MiniGame GetInstance()
	{
		if (Instance == null)
		{
			Instance = new MiniGame();
		}
		return Instance;
	}

	public void SaveGame()
	{
		MyPlayerPrefs.SetInt("minigame_turns", turnNumber);
		PlayerPrefs.Save();
	}
}
