using UnityEngine;
using Xunit;

public class HistoireDBTests
{
	[Fact]
	public void LoadJSON_KeysRowsAndKeepsDefaults()
	{
		HistoireDB db = new HistoireDB();
		db.LoadJSON("{\"HistoireDB\":[{\"chapitre\":\"2\",\"scene\":\"5\",\"phrase\":\"10\",\"text\":\"Salut\",\"sound1volume\":\"0\"},{\"chapitre\":\"3\",\"scene\":\"1\",\"phrase\":\"1\"}]}");
		HistoireDBRow row = db.GetRow("PHRASE_2_5_10");
		Assert.Equal("Salut", row._TEXT);
		Assert.Equal(0f, row._SOUND1_VOLUME);
		Assert.Equal(1f, row._SOUND2_VOLUME);
		Assert.Equal(string.Empty, row._CAMERA_ZOOM);
		Assert.Equal(3, db.nbChapitre);
	}
}
