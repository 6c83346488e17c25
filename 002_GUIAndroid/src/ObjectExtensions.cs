namespace GUIAndroid
{
	/// <summary>
	/// Carries a .NET object through Java-side APIs that take a Java.Lang.Object (such as a
	/// filter's results) and takes it out again.
	/// </summary>
	public static class ObjectExtensions
	{
		public static Java.Lang.Object ToJavaObject(this object value)
		{
			return value == null ? null : new JavaHolder(value);
		}

		/// <summary>
		/// Throws InvalidCastException when the Java object was not made by ToJavaObject or holds
		/// another type.
		/// </summary>
		public static T ToNetObject<T>(this Java.Lang.Object value)
		{
			if (value == null)
			{
				return default(T);
			}
			return (T)((JavaHolder)value).Instance;
		}

		private class JavaHolder : Java.Lang.Object
		{
			public readonly object Instance;

			public JavaHolder(object instance)
			{
				Instance = instance;
			}
		}
	}
}
