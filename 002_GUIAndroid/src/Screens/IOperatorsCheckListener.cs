/*
 * Callback that reports whether operators were available when the call completed.
 */
namespace GUIAndroid.Screens
{
    public interface IOperatorsCheckListener
    {
        void CallForOperatorsCompleted(bool isOperatorsAvailable);
    }
}
