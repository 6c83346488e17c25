/*
 * Begin-date filter contract: show the options with a selected index, then report a change or a
 * cancel.
 */
namespace GUIAndroid.Screens
{
	public interface IFilterableByBeginDate
	{
        void OnFilterChanged(int filterCode);
        void OnFilterCanceled();
        void ShowFilterRequested(string[] options, int selected);
	}
}
