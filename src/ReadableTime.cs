public class ReadableTime
{
	/// <summary>
	/// "HH:MM:SS" ; les heures peuvent depasser 24 (90061 s donne "25:01:01"), un temps negatif
	/// donne "00:00:00".
	/// </summary>
	public static string SecondesToReadableTime(float secondes)
	{
		int total = secondes > 0 ? (int)secondes : 0;
		int heures = total / 3600;
		int minutes = (total % 3600) / 60;
		int sec = total % 60;
		return heures.ToString("00") + ":" + minutes.ToString("00") + ":" + sec.ToString("00");
	}
}
