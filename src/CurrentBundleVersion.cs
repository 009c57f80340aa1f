/// <summary>
/// Holds the short version string in a writable static field, which starts at "1.0".
/// </summary>
public static class CurrentBundleVersion
{
	public static string shortVersion = "1.0";
}
