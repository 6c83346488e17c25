/*
 * Shows a helpdesk contact form that collects a name, contact details and, when helpdesk groups
 * are loaded, a topic, then sends them to HelpdeskManager for authorization. OnCreateView inflates
 * the layout and restores the last saved name from local settings. It also wires both text fields
 * so Send is enabled only while each holds non-blank text. Pressing Send saves a changed name,
 * then SendMessage locks the form, awaits AuthorizeHelpdeskUser, and reports either an error or
 * completion to the host activity. Each request adds a cancellation source to ctsList and
 * refreshes the menu item before and after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GUIAndroid.Helper;
using Object = Java.Lang.Object;

namespace GUIAndroid.Screens
{
    public class OnlineAuthorizationHelpdeskFragment : CommonHelpdeskFragment
    {
        private EditText etName;
        private EditText etContactDetails;
        private Spinner spnTopic;
        /// <summary>
        /// Id of the helpdesk group picked in the spinner; it holds 0, the field default, until the
        /// spinner raises ItemSelected.
        /// </summary>
        private long selectedHelpdeskTopicId;

        public OnlineAuthorizationHelpdeskFragment()
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen(nameof(OnlineAuthorizationHelpdeskFragment));
        }

        /// <summary>
        /// Called to have the fragment instantiate its user interface view.
        /// </summary>
        /// <returns>The created view.</returns>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var fragmentView = inflater.Inflate(Resource.Layout.ContactDetailsHelpdesk, container, false);

            btnSend = fragmentView.FindViewById<Button>(Resource.Id.btnSend);
            etName = fragmentView.FindViewById<EditText>(Resource.Id.etName);
            etContactDetails = fragmentView.FindViewById<EditText>(Resource.Id.etContactDetails);
            var llName = fragmentView.FindViewById<View>(Resource.Id.llName);
            spnTopic = fragmentView.FindViewById<Spinner>(Resource.Id.spnTopic);

            // Prefills the name that the Send handler last stored, or an empty string if none was
            // stored yet.
            etName.Text = SettingsManager.localSettings.GetString(TextHelper.localSettingsHelpdeskContactName, "");

            etName.AfterTextChanged += (sender, e) => EnableDisableButtons();

            etContactDetails.AfterTextChanged += (sender, e) => EnableDisableButtons();

            btnSend.Click += async (sender, e) =>
            {
                var contactName = etName.Text;
                // Writes the name only when it differs from the stored one, so repeated sends with
                // the same name skip the Commit.
                if (SettingsManager.localSettings.GetString(TextHelper.localSettingsHelpdeskContactName, "") != contactName)
                {
                    SettingsManager.localSettings.PutValue(TextHelper.localSettingsHelpdeskContactName, contactName).Commit();
                }

                await SendMessage();
            };

            // Sets the initial button state, because the AfterTextChanged handlers were attached
            // after the prefilled name was set and did not run for it.
            EnableDisableButtons();

            if (HelpdeskManager.Groups != null && HelpdeskManager.Groups.Count > 0)
            {
                var adapterHelpdeskOptions = new ArrayAdapter<string>(Android.App.Application.Context, Resource.Layout.TopicSpinnerItem, HelpdeskManager.Groups.Select(a => a.Name).ToArray());
                adapterHelpdeskOptions.SetDropDownViewResource(Resource.Layout.TopicSpinnerDropDownItem);
                spnTopic.Adapter = adapterHelpdeskOptions;
                // The event id is the adapter row id, which ArrayAdapter reports as the position,
                // so it indexes Groups in the order the names were listed; picking the second name
                // stores the Id of Groups[1].
                spnTopic.ItemSelected += (a, j) => selectedHelpdeskTopicId = HelpdeskManager.Groups[(int)j.Id].Id;
                llName.Visibility = ViewStates.Visible;
            }
            else
            {
                // With no groups loaded, the row is hidden and selectedHelpdeskTopicId is never
                // set by the spinner.
                llName.Visibility = ViewStates.Gone;
            }
            return fragmentView;
        }

        private void EnableDisableButtons()
        {
            // Example: the name "Ann" with contact details made only of spaces leaves Send
            // disabled.
            btnSend.Enabled = !(string.IsNullOrWhiteSpace(etName.Text) || string.IsNullOrWhiteSpace(etContactDetails.Text));
        }

        private async Task<HelpdeskManager.AuthorizeCompletedEventArgs> AuthorizeHelpdeskUser()
        {
            if (this.ClearAsyncOperations())
                return null;

            var cts = new CancellationTokenSource();

            CancellationToken ct = cts.Token;

            // The source is added to ctsList before AdjustRefreshMenuItem runs, so the menu item
            // is refreshed while the request is listed.
            ctsList.Add(cts);

            AdjustRefreshMenuItem();

            var result = await HelpdeskManager.AuthorizeTaskAsync(ct, etName.Text, null, selectedHelpdeskTopicId, etContactDetails.Text, LanguageMapper.CurrentLanguage);

            // A source whose token was cancelled stays in ctsList; only a request that was not
            // cancelled removes its own source here.
            if (!(ct.IsCancellationRequested))
            {
                ctsList.Remove(cts);
            }

            AdjustRefreshMenuItem();

            return result;
        }

        private async Task<HelpdeskManager.AddMessageCompletedEventArgs> AddHelpdeskMessage()
        {
            if (this.ClearAsyncOperations())
                return null;

            var cts = new CancellationTokenSource();

            CancellationToken ct = cts.Token;

            ctsList.Add(cts);

            AdjustRefreshMenuItem();

            var result = await HelpdeskManager.AddMessageTaskAsync(CancellationToken.None, etContactDetails.Text, LanguageMapper.CurrentLanguage);

            if (!(ct.IsCancellationRequested))
            {
                ctsList.Remove(cts);
            }

            AdjustRefreshMenuItem();

            return result;
        }

        protected async Task SendMessage()
        {
            // Locks the form before the first await, so a second tap cannot start another
            // authorization while this one runs.
            btnSend.Enabled = false;
            etName.Enabled = false;
            etContactDetails.Enabled = false;

            // AuthorizeHelpdeskUser returns null when ClearAsyncOperations reports true. A null
            // result means no request was made, so the host is not told authorization completed.
            var result = await AuthorizeHelpdeskUser();
            if (result != null && result.Error != null)
            {
                (this.Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.standard_errorTitle, result.Error);
            }
            else if (result != null)
            {
                (this.Activity as IHelpdeskAuthorizationListener).AuthorizationCompleted();
            }

            // Unlocks all three controls whatever the outcome, including a null result or an
            // error.
            btnSend.Enabled = true;
            etName.Enabled = true;
            etContactDetails.Enabled = true;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Throwing here makes the cast to IHelpdeskAuthorizationListener in SendMessage
            // non-null for any host the fragment stays attached to.
            if (!(context is IHelpdeskAuthorizationListener))
            {
                throw new NotImplementedException("Host activity must implement IHelpdeskAuthorizationListener");
            }
        }
    }
}
