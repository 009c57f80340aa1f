/*
 * Tests HistoireDB's JSON loading and lookup. Rows are keyed "PHRASE_chapitre_scene_phrase", and
 * unset volumes and camera zoom get their defaults. nbChapitre follows the highest chapter loaded.
 * A lookup of an unknown key returns null and later takes the player back to Main.
 */
using UnityEngine;
using Xunit;

public class HistoireDBTests : GameTest
{
	[Fact]
	public void LoadJSON_KeysRowsAndKeepsDefaults()
	{
		HistoireDB db = new HistoireDB();
		// The second row holds only the key fields, yet its chapter 3 is enough to raise
		// nbChapitre to 3.
		db.LoadJSON("{\"HistoireDB\":[{\"chapitre\":\"2\",\"scene\":\"5\",\"phrase\":\"10\",\"text\":\"Salut\",\"sound1volume\":\"0\",\"sound3volume\":\"\"},{\"chapitre\":\"3\",\"scene\":\"1\",\"phrase\":\"1\"}]}");
		HistoireDBRow row = db.GetRow("PHRASE_2_5_10");
		Assert.Equal("Salut", row._TEXT);
		// A written "0" is kept as silence, while an empty or absent volume falls back to full
		// volume.
		Assert.Equal(0f, row._SOUND1_VOLUME);
		Assert.Equal(1f, row._SOUND2_VOLUME);
		Assert.Equal(1f, row._SOUND3_VOLUME); // empty: full volume
		Assert.Equal(string.Empty, row._CAMERA_ZOOM);
		Assert.Equal(3, db.nbChapitre);
	}

	// "{}" keeps the rows; any other payload replaces them; nbChapitre is never lowered;
	// an unknown key gives null and sends the player back to Main.
	[Fact]
	public void LoadJSON_EmptyPayloadKeepsRows_OtherReplaces_UnknownKeyBackToMain()
	{
		HistoireDB db = new HistoireDB();
		// A new HistoireDB has no chapter yet and reports -1.
		Assert.Equal(-1, db.nbChapitre);
		db.LoadJSON("{\"HistoireDB\":[{\"chapitre\":\"3\",\"scene\":\"1\",\"phrase\":\"1\",\"text\":\"A\"}]}");
		db.LoadJSON("{}");
		Assert.Equal("A", db.GetRow("PHRASE_3_1_1")._TEXT);
		Assert.Equal(3, db.nbChapitre);

		db.LoadJSON("{\"HistoireDB\":[{\"chapitre\":\"1\",\"scene\":\"2\",\"phrase\":\"4\",\"text\":\"B\"}]}");
		Assert.Equal("B", db.GetRow("PHRASE_1_2_4")._TEXT);
		Assert.False(db.Rows.ContainsKey("PHRASE_3_1_1"));
		Assert.Equal(3, db.nbChapitre);
		// The return to Main is not immediate: no scene is current right after the load, and Main
		// only becomes current once the engine has run.
		Assert.Null(EngineHost.CurrentScene);

		Assert.Null(db.GetRow("PHRASE_3_1_1"));
		Program.Settle(0.1f);
		Assert.Equal("Main", EngineHost.CurrentScene);
	}
}
