namespace GUIAndroid
{
	/// <summary>
	/// Keys of values the app keeps in SettingsManager.localSettings.
	/// </summary>
	public static class PreferencesHelper
	{
		/// <summary>
		/// The e-mail address the helpdesk history was last sent to.
		/// </summary>
		public const string LastEmail = "LastEmail";
	}
}
