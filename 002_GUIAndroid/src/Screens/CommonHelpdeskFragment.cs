using Android.Widget;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Base of the helpdesk fragments: a refreshable fragment whose layout has a send button.
    /// </summary>
    public class CommonHelpdeskFragment : RefreshableFragment
    {
        protected Button btnSend;

        public CommonHelpdeskFragment()
        {
        }
    }
}
