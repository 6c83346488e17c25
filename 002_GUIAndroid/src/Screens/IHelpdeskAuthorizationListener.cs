/*
 * Callback that is signalled once helpdesk authorization has completed.
 */
namespace GUIAndroid.Screens
{
    public interface IHelpdeskAuthorizationListener
    {
        void AuthorizationCompleted();
    }
}
