/*
 * Makes the HockeyApp crash manager upload crash reports without asking.
 */
namespace GUIAndroid
{
	public class CrashManagerListener : HockeyApp.CrashManagerListener
	{
		public CrashManagerListener()
		{
		}

		public override bool ShouldAutoUploadCrashes()
		{
			return true;
		}
	}
}
