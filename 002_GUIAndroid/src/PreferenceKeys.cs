namespace GUIAndroid
{
	/// <summary>
	/// Keys of the app's default shared preferences.
	/// </summary>
	public static class PreferenceKeys
	{
		/// <summary>
		/// The live data refresh interval in seconds, kept as a string; the key the live event
		/// screen reads too.
		/// </summary>
		public const string AutorefreshRate = "autorefreshrate";
	}
}
