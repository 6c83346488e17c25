namespace Core.DAL
{
	/// <summary>
	/// Attribute names of the live payload replies, besides their sports tree.
	/// </summary>
	public static class Reply
	{
		/// <summary>
		/// The ids of the events deleted since the modifyDate of the request.
		/// </summary>
		public const string Collections = "collections";

		/// <summary>
		/// The modifyDate of the reply, sent back as modifyDate in the next request.
		/// </summary>
		public const string EpochVersion = "epoch_version";
	}
}
