/*
 * Callback that is signalled after a helpdesk offline message has been sent.
 */
namespace GUIAndroid.Screens
{
    public interface IHelpdeskOfflineMessageListener
    {
        void MessageHasBeenSent();
    }
}
