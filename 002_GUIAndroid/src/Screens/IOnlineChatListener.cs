/*
 * Callback that asks its implementer to close the chat dialog.
 */
namespace GUIAndroid.Screens
{
    public interface IOnlineChatListener
    {
        void CloseDialogRequested();
    }
}
