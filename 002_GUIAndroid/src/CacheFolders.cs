namespace GUIAndroid
{
	/// <summary>
	/// Keys under which CachingManager keeps the app's cached data.
	/// </summary>
	public static class CacheFolders
	{
		public const string Championships = "Championships";
	}
}
