using Xunit;

// Jobs 1-17 of shared/JOBS.md, each through the example's scenes and the server stand-in.
public class StoryJobsTests : GameTest
{
	const string Texte = "UI/InterfaceGUI/PnjTexte";

	[Fact]
	public void Job01_PlayShowsLoadingThenMainAfterTimeout()
	{
		Load("Accueil", 0.5f);
		Run("click UI/PlayBtn");
		Assert.Contains("UI/PanelLoading/Text", Screen());
		Run("wait 3");
		Assert.Equal("Main", UnityEngine.EngineHost.CurrentScene);
	}

	[Fact]
	public void Job03_FirstTapCompletesTypingSecondSpendsEnergy()
	{
		Load("Main");
		Run("click " + Texte);
		Assert.Equal("Salut ! Tu dois être ma nouvelle voisine.", TextAt(Texte + "/Text"));
		Run("click " + Texte);
		Assert.Equal(2, Me.Phrase);
		Assert.Equal(5, Me.Energie);
		Assert.Contains("5/", TextAt("UI/EnergieBtn/Text"));
	}
}
