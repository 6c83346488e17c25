namespace GUIAndroid.Helper
{
	/// <summary>
	/// Keys of texts the app keeps in SettingsManager.localSettings.
	/// </summary>
	public static class TextHelper
	{
		/// <summary>
		/// The name last given in the helpdesk authorization.
		/// </summary>
		public const string localSettingsHelpdeskContactName = "HelpdeskContactName";
	}
}
