using System;
using Android.Views;

namespace GUIAndroid
{
	/// <summary>
	/// Arguments of the drawer toggle's DrawerOpened and DrawerClosed events: the drawer view that
	/// opened or closed.
	/// </summary>
	public class ActionBarDrawerEventArgs : EventArgs
	{
		public ActionBarDrawerEventArgs(View drawerView)
		{
			DrawerView = drawerView;
		}

		public View DrawerView { get; private set; }
	}
}
