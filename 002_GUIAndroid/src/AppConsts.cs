namespace GUIAndroid
{
	/// <summary>
	/// Names of the service's general settings that the app asks SettingsManager about.
	/// </summary>
	public static class AppConsts
	{
		/// <summary>
		/// Whether live bets come over the WebSocket.
		/// </summary>
		public const string LiveBetsWsSettingKey = "LiveBetsWs";
	}
}
