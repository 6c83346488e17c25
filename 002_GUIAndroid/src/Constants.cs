namespace GUIAndroid
{
	/// <summary>
	/// Names of Intent extras and fragment tags of the date selection screens.
	/// </summary>
	public static class Constants
	{
		public static class IntentExtra
		{
			/// <summary>
			/// long[]: the selectable days as Unix timestamps.
			/// </summary>
			public const string AVAILABLE_DAYS = "AVAILABLE_DAYS";

			/// <summary>
			/// long[]: the number of events on each of AVAILABLE_DAYS.
			/// </summary>
			public const string AVAILABLE_DAYS_EVENTS = "AVAILABLE_DAYS_EVENTS";

			/// <summary>
			/// long: the last selectable day as a Unix timestamp, -1 for none.
			/// </summary>
			public const string MAX_DATE = "MAX_DATE";

			/// <summary>
			/// long: the selected day as a Unix timestamp.
			/// </summary>
			public const string CURRENT_DATE = "CURRENT_DATE";
		}

		public static class Fragments
		{
			public const string MONTH_YEAR_DIALOG = "MONTH_YEAR_DIALOG";
		}
	}
}
