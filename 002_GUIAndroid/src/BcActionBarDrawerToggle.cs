using Android.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace GUIAndroid
{
	/// <summary>
	/// The drawer toggle of the sliding menu screens: the support library's toggle, which also
	/// tells its listeners through events when the drawer has opened or closed.
	/// </summary>
	public class BcActionBarDrawerToggle : Android.Support.V7.App.ActionBarDrawerToggle
	{
		public event ActionBarDrawerChangedEventHandler DrawerOpened;
		public event ActionBarDrawerChangedEventHandler DrawerClosed;

		public BcActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
			: base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
		{
		}

		public override void OnDrawerOpened(View drawerView)
		{
			base.OnDrawerOpened(drawerView);

			ActionBarDrawerChangedEventHandler handler = DrawerOpened;
			if (handler != null)
			{
				handler(this, new ActionBarDrawerEventArgs(drawerView));
			}
		}

		public override void OnDrawerClosed(View drawerView)
		{
			base.OnDrawerClosed(drawerView);

			ActionBarDrawerChangedEventHandler handler = DrawerClosed;
			if (handler != null)
			{
				handler(this, new ActionBarDrawerEventArgs(drawerView));
			}
		}
	}
}
