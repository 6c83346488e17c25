/*
 * Bet-type filter contract: show the VisualGroup-to-id options and the selected ids, then report
 * the new selection or a cancel.
 */
using System.Collections.Generic;
using Core.BL;

namespace GUIAndroid.Screens
{
	public interface IFilterableByBetTypes
	{
        void ShowFilterRequested(Dictionary<VisualGroup, long> options, long[] selected);
		void OnFilterChanged(long[] selected);
		void OnFilterCanceled();
	}
}
