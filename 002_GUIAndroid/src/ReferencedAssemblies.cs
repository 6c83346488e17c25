namespace GUIAndroid
{
	/// <summary>
	/// Names of the app's own assemblies.
	/// </summary>
	public static class ReferencedAssemblies
	{
		/// <summary>
		/// The app's project (and assembly) name, which its service intents carry as category.
		/// </summary>
		public const string ApplicationProjectName = "GUIAndroid";
	}
}
