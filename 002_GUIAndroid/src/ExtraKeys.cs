namespace GUIAndroid
{
	/// <summary>
	/// Names of the Intent extras passed between screens.
	/// </summary>
	public static class ExtraKeys
	{
		/// <summary>
		/// long[]: the ids of the chosen sports.
		/// </summary>
		public const string SportIdArray = "SPORT_ID_ARRAY";
	}
}
