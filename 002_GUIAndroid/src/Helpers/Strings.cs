namespace GUIAndroid.Helpers
{
	/// <summary>
	/// Fixed texts of the statistics screen: its argument key, how its page is loaded, and its
	/// analytics screen name.
	/// </summary>
	public static class Strings
	{
		/// <summary>
		/// The argument (and saved state) key of the statistics page address.
		/// </summary>
		public const string statlinkKey = "statlink";

		public const string mime = "text/html";

		public const string encoding = "utf-8";

		public const string guiAnalytScreenEventStatistic = "Event statistics";
	}
}
