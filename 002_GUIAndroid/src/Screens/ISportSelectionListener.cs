/*
 * Callback that receives the selected sport type ids.
 */
namespace GUIAndroid.Screens
{
	public interface ISportSelectionListener
	{
        void SportTypeSelected(long[] sport_type_ids);
	}
}
