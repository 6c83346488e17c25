/*
 * Contract for navigating to the given SportEvent.
 */
using Core.BL;

namespace GUIAndroid.Screens
{
	public interface INavigateToLiveEvent
	{
		void NavigateTo(SportEvent sportEvent);
	}
}
