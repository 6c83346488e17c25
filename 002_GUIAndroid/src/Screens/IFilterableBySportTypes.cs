/*
 * Sport-type filter contract: show the SportType options and the selected ids, then report the
 * change or a cancel.
 */
using Core.BL;

namespace GUIAndroid.Screens
{
	public interface IFilterableBySportTypes
	{
        void ShowFilterRequested(SportType[] options, long[] selected);
		void OnFilterChanged(long[] selected);
		void OnFilterCanceled();
	}
}
