/*
 * Callback that is notified with the SportEvent that was selected.
 */
using Core.BL;

namespace GUIAndroid.Screens
{
	public interface IEventSelectionListener
	{
        void EventSelected(SportEvent sportEvent);
	}
}
