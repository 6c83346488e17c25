/*
 * Collects a name, an email address and a message for an offline helpdesk request and sends them
 * through HelpdeskManager. Name and email are prefilled from local settings and written back on
 * send when they differ, so they carry over to later visits. Text-change handlers keep the send
 * button enabled only while the name is non-blank, the email passes Utils.IsEmailValid and the
 * message is non-blank. Sending locks the inputs, registers a cancellation source with the hosting
 * SlidingMenuActivity and awaits the request. It then shows an error or tells the host activity,
 * through IHelpdeskOfflineMessageListener, that the message went out.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Android.OS;
using Android.Text;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;

using Core;
using Core.BL;
using Core.DL;
using Core.BL.Managers;
using Core.CoreUtils;

using GUIAndroid.Helpers;



namespace GUIAndroid.Screens
{
    public class OfflineHelpdeskFragment : CommonHelpdeskFragment
    {      
        public override void OnResume()
        {
            base.OnResume();

            // Registers the analytics screen name each time the fragment becomes visible again.
            SetAnalyticsScreen("Offline helpdesk");                               
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);            
            // The view from the base call is replaced by this layout, so every control below is
            // looked up in the helpdesk layout.
            view = inflater.Inflate(Resource.Layout.OfflineHelpdeskSendMessageLayout, container, false);
            
            this.edtName = view.FindViewById<EditText>(Resource.Id.edtName);
            this.edtEmail= view.FindViewById<EditText>(Resource.Id.edtEmail);
            this.edtMessage = view.FindViewById<EditText>(Resource.Id.edtMessage);

            this.btnSend = view.FindViewById<Button>(Resource.Id.btnSend);            

            // An empty string is the default when nothing has been saved yet; the message itself
            // is never stored.
            this.edtName.Text = SettingsManager.localSettings.GetString("Offline_helpdesk_name", "");
            this.edtEmail.Text = SettingsManager.localSettings.GetString("Offline_helpdesk_email", "");

            this.edtName.AfterTextChanged += EdtNameTextChanged;
            this.edtEmail.AfterTextChanged += EdtEmailTextChanged;
            this.edtMessage.AfterTextChanged += EdtMessageTextChanged;

            this.btnSend.Click += OnBtnSendClicked;
            
            // The prefilled text above is assigned before the handlers are attached, so it does
            // not trigger them; this call sets the initial button state.
            this.AdjustSendButton();

            return view;
        }

        /// <summary>
        /// A whitespace-only name such as "  " disables the button even when the email and message
        /// are valid.
        /// </summary>
        private void AdjustSendButton()
        {
            this.btnSend.Enabled = !string.IsNullOrWhiteSpace(this.edtName.Text) &&
                       Utils.IsEmailValid(this.edtEmail.Text) &&
                       !string.IsNullOrWhiteSpace(this.edtMessage.Text);
        }

        protected async Task SendMessage()
        {
            try
            {
                var activity = this.Activity as SlidingMenuActivity;

                // Clears the async operations the activity tracks before this send registers its
                // own cancellation source.
                if (activity != null) activity.ClearAsyncOperations();

                edtMessage.Enabled = false;
                edtEmail.Enabled = false;
                edtName.Enabled = false;
                btnSend.Enabled = false;

                // The activity holds this source and can cancel the request; after the await, the
                // token decides whether the result is shown at all.
                var cts = new CancellationTokenSource();
                var ct = cts.Token;

                if (activity != null) activity.AddCts(cts);
                activity.AdjustRefreshMenuItem();

                var response = await HelpdeskManager.SendMailTaskAsync(ct,
                    edtMessage.Text.Trim(),
                    edtEmail.Text.Trim(),
                    edtName.Text.Trim(),
                    0,
                    null,
                    LanguageMapper.CurrentLanguage);

                // When the request was cancelled, the source is not removed here and no result or
                // error is shown, but the inputs are still unlocked below.
                if (!ct.IsCancellationRequested)
                {
                    if (activity != null) activity.RemoveCts(cts);
                }

                if (activity != null) activity.AdjustRefreshMenuItem();

                if (!ct.IsCancellationRequested)
                {
                    // There are three outcomes: an error object in Error, a successful send in
                    // IsSent, or a send that did not go through, with its reason in SendError.
                    if (response.Error != null)
                    {
                        if (activity != null) activity.ShowErrorDetails(Resource.String.error, response.Error);
                    }
                    else if (response.IsSent)
                    {
                        // Only the message is cleared, so name and email stay filled. The cast
                        // relies on the listener check in OnAttach.
                        this.edtMessage.Text = "";
                        ((IHelpdeskOfflineMessageListener) this.Activity).MessageHasBeenSent();
                    }
                    else
                    {
                        if (activity != null) activity.ShowErrorDetails(Resource.String.error, response.SendError);
                    }
                }

                // Unlocks the inputs after any outcome that did not throw, including cancellation.
                this.edtMessage.Enabled = true;
                this.edtEmail.Enabled = true;
                this.edtName.Enabled = true;
                this.btnSend.Enabled = true;                
            }
            catch (Exception)
            {
                throw;
            }            
        }

        private async void OnBtnSendClicked(object sender, EventArgs e)
        {
            var name = this.edtName.Text.Trim();
            var email = this.edtEmail.Text.Trim();
            var modified = false;

            // Stored values are compared after trimming, so a stored "Ann" and a typed " Ann "
            // cause no write. Commit runs once, and only if at least one value changed.
            if (name != SettingsManager.localSettings.GetString("Offline_helpdesk_name", ""))
            {
                SettingsManager.localSettings.PutValue("Offline_helpdesk_name", name);
                modified = true;
            }

            if (email != SettingsManager.localSettings.GetString("Offline_helpdesk_email", ""))
            {
                SettingsManager.localSettings.PutValue("Offline_helpdesk_email", email);
                modified = true;
            }

            if (modified)
            {
                SettingsManager.localSettings.Commit();
            }

            await SendMessage();
        }

        private void EdtNameTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            AdjustSendButton();
        }

        private void EdtEmailTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            // Besides the button state, the email text is shown in the normal colour when valid
            // and in grey while it is not.
            if (Utils.IsEmailValid(this.edtEmail.Text))
            {
                this.edtEmail.SetTextColor(this.Resources.GetColor(Resource.Color.text_normal));
            }
            else
            {
                this.edtEmail.SetTextColor(this.Resources.GetColor(Resource.Color.text_gray));
            }

            AdjustSendButton();
        }

        private void EdtMessageTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            AdjustSendButton();
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Attaching to a context that does not implement IHelpdeskOfflineMessageListener
            // throws, which guarantees the host can be notified after a successful send.
            if (!(context is IHelpdeskOfflineMessageListener))
            {
                throw new NotImplementedException();
            }            
        }        

        private EditText edtName;
        private EditText edtEmail;
        private EditText edtMessage;
    }
}
