/*
 * Callback that receives an array of selected championship ids.
 */
namespace GUIAndroid.Screens
{
    public interface IChampionshipSelectionListener
    {
        void ChampionshipSelected(long[] championships_ids);
    }
}
