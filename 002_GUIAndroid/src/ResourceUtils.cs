namespace GUIAndroid
{
	/// <summary>
	/// Helpers for building texts from several resource values.
	/// </summary>
	public static class ResourceUtils
	{
		/// <summary>
		/// Put between the parts of a text joined from several values.
		/// </summary>
		public const string SplitFlag = ", ";
	}
}
