using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens.Helpdesk
{
    /// <summary>
    /// The helpdesk. A signed-in user goes straight to the chat; otherwise the screen asks whether
    /// operators are on duty and offers the chat sign-in when they are, or the offline message
    /// form when not. Signing in opens the chat, a sent offline message its confirmation, and
    /// closing the chat closes the screen.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class HelpdeskScreen : CommonFragmentScreen, IOperatorsCheckListener, IHelpdeskAuthorizationListener, IHelpdeskOfflineMessageListener, IOnlineChatListener
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CommonFragmentLayout);

            SetSlidingMenuView(Resource.Layout.menu);
            CreateSlidingMenu(Resource.String.HelpdeskTitle);

            // A recreated activity keeps the helpdesk step it had restored.
            if (SupportFragmentManager.BackStackEntryCount == 0 && (SupportFragmentManager.Fragments == null || SupportFragmentManager.Fragments.Count == 0))
            {
                if (HelpdeskManager.IsAuthorized())
                {
                    SwitchScreens(new OnlineMessagesHelpdeskFragment(), false, true);
                }
                else
                {
                    CheckOperators();
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            HighlightItem(MenuItemId.Helpdesk);
        }

        /// <summary>
        /// Asks the service whether operators are on duty; the answer goes to
        /// CallForOperatorsCompleted, an error to the error dialog with a retry.
        /// </summary>
        private async void CheckOperators()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            AddCts(cts);
            ShowLoading();

            try
            {
                HelpdeskManager.CallOperatorsCompletedEventArgs result = await HelpdeskManager.CallOperatorsTaskAsync(cts.Token, LanguageMapper.CurrentLanguage);

                HideLoading();
                if (cts.IsCancellationRequested)
                    return;
                RemoveCts(cts);

                if (result.Error != null)
                {
                    ShowErrorDetails(Resource.String.error_calling_operators, result.Error, CheckOperators);
                    return;
                }

                ((IOperatorsCheckListener)this).CallForOperatorsCompleted(result.IsOperatorsAvailable);
            }
            catch (Exception e)
            {
                HideLoading();
                RemoveCts(cts);
                LogAnalyticsException(e);
            }
        }

        void IOperatorsCheckListener.CallForOperatorsCompleted(bool isOperatorsAvailable)
        {
            if (isOperatorsAvailable)
                SwitchScreens(new OnlineAuthorizationHelpdeskFragment(), false, true);
            else
                SwitchScreens(new OfflineHelpdeskFragment(), false, true);
        }

        void IHelpdeskAuthorizationListener.AuthorizationCompleted()
        {
            SwitchScreens(new OnlineMessagesHelpdeskFragment(), true, true);
        }

        void IHelpdeskOfflineMessageListener.MessageHasBeenSent()
        {
            SwitchScreens(new OfflineMessageIsSentHelpdeskFragment(), true, true);
        }

        void IOnlineChatListener.CloseDialogRequested()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }
    }
}
