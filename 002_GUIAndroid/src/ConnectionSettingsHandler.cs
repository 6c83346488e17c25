namespace GUIAndroid
{
	/// <summary>
	/// Keys of the line's settings kept in SettingsManager.localSettings.
	/// </summary>
	public static class ConnectionSettingsHandler
	{
		/// <summary>
		/// The begin time filter of the planned events' sports (an index of the time_filter
		/// array): the key SportTypesFragment reads its filter from.
		/// </summary>
		public const string FILTER_PLANNED_EVENTS_BEGIN_DATE_PREFERENCE_KEY = "SportTypesFragment.timeFilter";
	}
}
