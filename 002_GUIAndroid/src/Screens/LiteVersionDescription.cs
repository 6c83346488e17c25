using Android.App;
using Android.Content.PM;
using Android.OS;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Describes the full version of the app, which the screens offer where this one cannot go
    /// on (placing bets).
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class LiteVersionDescription : SlidingMenuActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FullVersion);

            SetSlidingMenuView(Resource.Layout.menu);
            CreateSlidingMenu(Resource.String.lite_version_btn_title);
        }
    }
}
