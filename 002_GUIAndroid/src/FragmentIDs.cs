namespace GUIAndroid
{
	/// <summary>
	/// Tags under which screens add their fragments, to find them again with FindFragmentByTag.
	/// </summary>
	public static class FragmentIDs
	{
		public const string SPORT_TYPES_LIST = "SPORT_TYPES_LIST";
		public const string CHAMPIONSHIPS_LIST = "CHAMPIONSHIPS_LIST";
	}
}
