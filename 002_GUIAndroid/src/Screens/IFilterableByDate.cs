/*
 * Date filter contract: show an initial and a maximum date, then report the chosen date or a
 * cancel.
 */
using System;

namespace GUIAndroid.Screens
{
	public interface IFilterableByDate
	{
        void ShowFilterRequested(DateTime initial_date, DateTime max_date);
        void OnFilterChanged(DateTime date);
        void OnFilterCanceled();
	}
}
