using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The settings screen: it shows BetsSettingsFragment.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class PreferencesScreen : CommonFragmentScreen
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CommonFragmentLayout);

            SetSlidingMenuView(Resource.Layout.menu);
            CreateSlidingMenu(Resource.String.Settings);

            // A recreated activity keeps its restored fragment.
            if (SupportFragmentManager.Fragments == null || !SupportFragmentManager.Fragments.Any(a => a is BetsSettingsFragment))
            {
                // This runs on first start, and when the fragment manager holds no list or no
                // BetsSettingsFragment. Otherwise a second settings fragment would stack on the
                // restored one.
                SwitchScreens(new BetsSettingsFragment(), false, true);
            }
        }
    }
}
