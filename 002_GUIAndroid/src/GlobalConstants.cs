namespace GUIAndroid
{
	/// <summary>
	/// Settings keys and event period keys of the championships list.
	/// </summary>
	public static class GlobalConstants
	{
		/// <summary>
		/// The championships' begin date filter, an index of championships_date_filters_array.
		/// </summary>
		public const string CHAMPONSHIPS_SELECTED_DATE_FILTER = "ChampionshipsFragment.dateFilter";

		/// <summary>
		/// The first part of the championships' cache key.
		/// </summary>
		public const string ACTICE_SPORTS_KEY = "ActiveSports";

		// Keys of Championship.EventsCountByPeriod, the same as those of the sports' counts, one
		// per filter index 1..7. The last filter covers two days.
		public const string LessThanHour = "LBL_NEXTHOUR";
		public const string LessThanTwoHours = "LBL_NEXT2HOURS";
		public const string LessThanFourHours = "LBL_NEXT4HOURS";
		public const string LessThanSixHours = "LBL_NEXT6HOURS";
		public const string LessThanTwelweHours = "LBL_NEXT12HOURS";
		public const string LessThanADay = "LBL_NEXTDAY";
		public const string LessThanAWeek = "LBL_NEXT2DAYS";
	}
}
