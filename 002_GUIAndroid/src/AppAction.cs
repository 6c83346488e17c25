/*
 * Declares the handler signature for drawer-change events carrying ActionBarDrawerEventArgs.
 */
namespace GUIAndroid
{
	public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
