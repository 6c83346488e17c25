/*
 * Shows the helpdesk chat conversation, polls for new messages while the screen is in front, and
 * sends the user's typed messages. A one-second timer runs a countdown whose progress is drawn on
 * the host activity's progress bar; when the countdown passes refreshSteps, ListMessages fetches
 * the conversation. ListMessages and SendMessage share the base class's ctsList and run only when
 * ClearAsyncOperations returns false. VisualizeAsyncBegin stops the timer and VisualizeAsyncEnd
 * restarts it. OnResume and OnPause hand polling between this fragment and the background Helpdesk
 * service.
 */
using System;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;
using Core.DL;
using GUIAndroidService;
using Android.Support.V7.Widget;
using System.Threading.Tasks;
using System.Threading;

using Android.Content;
using GUIAndroid.Screens;
using Android.App;
using Core.CoreUtils;
using Core.BL;
using Timer = System.Timers.Timer;
using System.Timers;
using gfHelpdeskManager = Core.BL.Managers.HelpdeskManager;
using gfHistoryRequestCompletedEventArgs = Core.BL.Managers.HelpdeskManager.HistoryRequestCompletedEventArgs;
using Android.Runtime;
using Android.Text;
using gfAddMessageCompletedEventArgs = Core.BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs;
using gfListMessagesCompletedEventArgs = Core.BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Must be hosted by an activity that is both a SlidingMenuActivity and an IOnlineChatListener,
    /// because the code casts Activity to both without checking the result.
    /// </summary>
    public class OnlineMessagesHelpdeskFragment : CommonHelpdeskFragment
    {
        #region  Properties


        private EditText txtMessage;
        private TextView txtHeaderName;
        private RecyclerView recyclerMessages;
        /// <summary>
        /// Kept in a field so it lives as long as the RecyclerView that uses it; it is set once in
        /// OnCreateView.
        /// </summary>
        private RecyclerView.LayoutManager layoutManager;
        private IMenuItem closeDialogMenuItem;


        #endregion

        #region Vars


        private HelpdeskMessagesAdapter messagesAdapter;
        private Timer refreshTimer;
        /// <summary>
        /// Counts timer ticks since the last fetch; VisualizeAsyncEnd resets it to 0 and
        /// VisualizeAsyncBegin sets it to refreshSteps so the bar reads full while a request runs.
        /// </summary>
        private int refreshProgress;
        /// <summary>
        /// Ticks the countdown takes before a fetch; OnResume lowers it from 10 to 5.
        /// </summary>
        private int refreshSteps = 10;
        /// <summary>
        /// True only between OnResume and OnPause; ticks that arrive while it is false still
        /// increment refreshProgress but neither draw nor fetch.
        /// </summary>
        private bool isResumed;


        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public OnlineMessagesHelpdeskFragment()
        {

            // A new Timer starts disabled, so the countdown only begins once VisualizeAsyncEnd
            // enables it after the first fetch.
            refreshTimer = new Timer();
            refreshTimer.Interval = 1000;
            // Elapsed fires on a thread-pool thread, so all field and view work is moved onto the
            // UI thread.
            refreshTimer.Elapsed += (sender, e) =>
            {
                // The timer keeps firing after the fragment is detached, and Activity is null
                // then, so this guard drops such ticks.
                if (this.Activity != null)
                    (this.Activity as SlidingMenuActivity).RunOnUiThread(
                        async () => // Action to perform
                        {
                            // Example with refreshSteps 5: ticks 1 to 5 set the bar to 2000, 4000
                            // and so on up to 10000; tick 6 makes refreshProgress 6, which is
                            // greater than 5, so the counter resets and a fetch starts about six
                            // seconds after the countdown restarted.
                            refreshProgress++;

                            if (isResumed)
                            {
                                (this.Activity as SlidingMenuActivity).SetSupportProgress(10000 * refreshProgress / refreshSteps);

                                if (refreshProgress > refreshSteps)
                                {
                                    // Reset before awaiting so ticks arriving during the fetch do
                                    // not start a second one; ListMessages also stops the timer.
                                    refreshProgress = 0;

                                    await ListMessages();
                                }
                            }
                        });
            };

            this.isResumed = false;
        }



        /// <summary>
        /// Handle refresh event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // Fetches only when the refresher is not clickable; the spinner is cleared in either
            // case so it never stays showing.
            if (!this.refresher.Clickable)
                await ListMessages();

            this.refresher.Refreshing = false;
        }

        /// <summary>
        /// OptionsMenu
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="inflater"></param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.onlinechat, menu);

            // refreshMenuItem belongs to the base class, which uses it in AdjustRefreshMenuItem
            // and LockRefreshItem.
            this.refreshMenuItem = menu.FindItem(Resource.Id.menuRefresh);

            this.closeDialogMenuItem = menu.FindItem(Resource.Id.menuCloseDialog);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// OptionsItemSelected
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuRefresh:

                    ((Android.App.Activity)base.Activity).RunOnUiThread( // to update the UI
                        async () => // Action to perform
                        {
                            await ListMessages();
                        });

                    return true;
                case Resource.Id.menuCloseDialog:

                    // Asks for confirmation before closing the conversation; SetCancelable(false)
                    // means only the buttons dismiss it.
                    AlertDialog.Builder alert = new AlertDialog.Builder(base.Activity);


                    alert.SetTitle(base.GetString(Resource.String.history_requested));
                    alert.SetCancelable(false)
                        .SetPositiveButton(base.GetString(Resource.String.common_ok), delegate
                        {
                            // The close request is not awaited and its result is not checked; the
                            // host is told straight away, and the cast is backed by the check in
                            // OnAttach.
                            HelpdeskManager.CloseDialogTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);

                            (base.Activity as IOnlineChatListener).CloseDialogRequested();
                        });
                    alert.SetNegativeButton(base.GetString(Resource.String.common_no), delegate { });

                    // create the AlertDialog that asks to close the conversation
                    var dialog = alert.Create();
                    dialog.Show();

                    return true;
                case Resource.Id.menuSendHistoryViaEmail:

                    // Builds the dialog that emails the conversation history to an address the
                    // user types, prefilled with the last address used.
                    var input = new EditText(base.Activity);
                    input.Text = SettingsManager.localSettings.GetString(PreferencesHelper.LastEmail, "");
                    input.TextAlignment = TextAlignment.Center;
                    input.InputType = InputTypes.TextVariationEmailAddress;

                    AlertDialog.Builder builder = new AlertDialog.Builder(base.Activity);

                    builder.SetTitle(Resource.String.send_history);
                    builder.SetMessage(Resource.String.type_email);
                    builder.SetPositiveButton(base.GetString(Resource.String.common_send), async (sender, e) =>
                    {
                        // Validated again on the trimmed text, since the live check below tests
                        // the untrimmed text.
                        if (Utils.IsEmailValid(input.Text.Trim()))
                        {
                            // Saving the address first means the next dialog is prefilled even if
                            // the history request fails.
                            SettingsManager.localSettings.PutValue(PreferencesHelper.LastEmail, input.Text.Trim()).Commit();

                            var args = await HelpdeskManager.HistoryRequestTaskAsync(CancellationToken.None, input.Text.Trim(), LanguageMapper.CurrentLanguage);

                            // The fragment may have been detached while the request ran, and a
                            // Toast needs a live context.
                            if (this.Activity == null)
                                return;
                            if (args.Error == null)
                                Toast.MakeText(this.Activity, Resource.String.message_sent, ToastLength.Short).Show();
                            else
                                Toast.MakeText(this.Activity, Resource.String.message_sent_problems, ToastLength.Short).Show();
                        }
                    });
                    builder.SetNegativeButton(base.GetString(Android.Resource.String.Cancel), delegate { });

                    AlertDialog dialog1 = builder.Create();

                    // The view is set before Show so it is part of the dialog when it is
                    // displayed.
                    dialog1.SetView(input);

                    dialog1.Show();

                    // Dialog buttons exist only after Show, so the button is looked up after the
                    // dialog is displayed.
                    Button okButton = dialog1.GetButton((int)DialogButtonType.Positive);
                    // Sets the starting state from the prefilled address so an empty or invalid
                    // one cannot be sent straight away.
                    okButton.Enabled = Utils.IsEmailValid(input.Text);

                    // Rechecks on every edit, turning the text green and enabling the send button
                    // while the address is valid, grey and disabled otherwise.
                    input.AfterTextChanged += (sender, e) =>
                    {
                        if (Utils.IsEmailValid(input.Text))
                        {
                            input.SetTextColor(this.Resources.GetColor(Resource.Color.text_green));
                            okButton.Enabled = true;
                        }
                        else
                        {
                            input.SetTextColor(this.Resources.GetColor(Resource.Color.Grey));
                            okButton.Enabled = false;
                        }
                    };

                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Marks a request as running: it hides the host's progress bar, stops the countdown timer
        /// and fills the progress value to 10000.
        /// </summary>
        private void VisualizeAsyncBegin()
        {
            if (this.Activity != null)
            {
                (this.Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(false);

                this.refreshTimer.Enabled = false;
                // Setting the counter to refreshSteps rather than 0 keeps a queued tick from
                // drawing a partial bar during the request.
                this.refreshProgress = this.refreshSteps;

                (this.Activity as SlidingMenuActivity).SetSupportProgress(10000);
            }

        }
        /// <summary>
        /// Ends a request: it shows the progress bar again and restarts the countdown from 0, so
        /// the next poll is refreshSteps ticks later.
        /// </summary>
        private void VisualizeAsyncEnd()
        {
            if (this.Activity != null)
            {
                (this.Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(true);

                this.refreshTimer.Enabled = true;
                this.refreshProgress = 0;

                (this.Activity as SlidingMenuActivity).SetSupportProgress(this.refreshProgress);
            }
        }

        /// <summary>
        /// Stops the background service and reloads the messages
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            this.SetAnalyticsScreen("Online Chat");

            this.isResumed = true;

            // The background Helpdesk service is stopped while the fragment is visible, so the
            // fragment's own timer is the only thing polling.
            this.Activity.StopService(new Intent(this.Activity, typeof(GUIAndroidService.Helpdesk)).AddCategory(ReferencedAssemblies.ApplicationProjectName));

            var notificationManager = (NotificationManager)this.Activity.GetSystemService(Context.NotificationService);
            // Removes the notification with id 1, which the code treats as out of date once the
            // chat is on screen.
            notificationManager.Cancel(1);

            // Set before the first fetch so every countdown after resuming uses 5 steps rather
            // than the constructor's 10.
            this.refreshSteps = 5;

            await ListMessages();
        }

        /// <summary>
        /// Stop TIMER and start the background service
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            this.isResumed = false;

            // Stops the timer and resets the bar, so no poll starts while paused.
            VisualizeAsyncBegin();

            // The service is restarted only for an authorized user; otherwise nothing polls while
            // the fragment is paused.
            if (HelpdeskManager.IsAuthorized())
            {
                this.Activity.StartService(new Intent(this.Activity, typeof(GUIAndroidService.Helpdesk)).AddCategory(ReferencedAssemblies.ApplicationProjectName));
            }
        }

        /// <summary>
        /// OnCreateView
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);


            // btnSend is a base-class field; the other views are this class's own.
            var view = inflater.Inflate(Resource.Layout.onlinechat_messages, container, false);

            this.btnSend = view.FindViewById<Button>(Resource.Id.pre_onlinechat_btnSend);
            this.txtMessage = view.FindViewById<EditText>(Resource.Id.pre_onlinechat_Message);
            this.txtHeaderName = view.FindViewById<TextView>(Resource.Id.header_name);
            this.recyclerMessages = view.FindViewById<RecyclerView>(Resource.Id.container_colors);

            this.txtHeaderName.Text = HelpdeskManager.UserInfo.Login;

            this.layoutManager = new LinearLayoutManager(this.Context);
            this.recyclerMessages.SetLayoutManager(this.layoutManager);

            // The adapter wraps the manager's shared Messages list itself, so after a fetch or
            // send NotifyDataSetChanged redraws whatever that list holds.
            this.messagesAdapter = new HelpdeskMessagesAdapter(HelpdeskManager.Messages);
            this.recyclerMessages.SetAdapter(this.messagesAdapter);

            this.btnSend.Click += this.OnSendClick;
            this.txtMessage.AfterTextChanged += this.OnMessageTextChanged;

            // Sets the send button's starting state, disabled for an empty message box.
            this.UpdateSendButton();

            this.HasOptionsMenu = true;
            return view;
        }

        /// <summary>
        /// The send button is enabled only when the message holds something other than whitespace.
        /// </summary>
        private void UpdateSendButton()
        {
            this.btnSend.Enabled = !string.IsNullOrWhiteSpace(this.txtMessage.Text);
        }

        /// <summary>
        /// Read messages
        /// </summary>
        /// <returns></returns>
        public async Task ListMessages()
        {
            try
            {
                // Nothing at all happens when ClearAsyncOperations returns true, and the timer
                // state is left as it was.
                if (!this.ClearAsyncOperations())
                {
                    this.VisualizeAsyncBegin();
                    CancellationTokenSource cts = new CancellationTokenSource();
                    CancellationToken ct;
                    // The source goes into the shared ctsList before the await so
                    // ClearAsyncOperations can see and cancel it while the request runs.
                    this.ctsList.Add(cts); //maintain track of cts
                    this.AdjustRefreshMenuItem();
                    ct = cts.Token;

                    Core.BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs results = 
                        await Core.BL.Managers.HelpdeskManager.ListMessagesTaskAsync(ct, LanguageMapper.CurrentLanguage);

                    try
                    {
                        //if cancellation wasn't requested then remove tracking of cts
                        if (!ct.IsCancellationRequested)
                        {
                            // A cancelled source is left in ctsList, and its result is ignored
                            // below.
                            this.ctsList.Remove(cts);
                        }

                        this.AdjustRefreshMenuItem();

                        if (!ct.IsCancellationRequested)
                        {
                            if (results.Error == null)
                            {
                                // Only a successful, uncancelled result redraws the list; an error
                                // goes to the host's error screen instead.
                                this.messagesAdapter.NotifyDataSetChanged();
                            }
                            else
                            {
                                (this.Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.error_communicating_webservice, results.Error);
                            }
                            this.refresher.Refreshing = false;

                            // The refresh item stays locked for three seconds after a fetch, and
                            // the countdown only restarts after that delay; the finally block
                            // unlocks the item even if the steps before it throw.
                            this.LockRefreshItem(true);
                            await Task.Delay(3000);
                        }

                        // Also runs after a cancelled request, so the countdown resumes in that
                        // case too.
                        this.VisualizeAsyncEnd();
                    }
                    finally
                    {
                        this.LockRefreshItem(false);
                    }

                    cts = null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the error display or the delay, is only
                // logged, which keeps the async timer and menu callers from seeing it.
                this.LogAnalyticsException(ex);
            }
        }

        /// <summary>
        /// Send message
        /// </summary>
        /// <returns></returns>
        protected async Task SendMessage()
        {
            // Uses the same ClearAsyncOperations and ctsList bookkeeping as ListMessages; when it
            // returns true the message is not sent.
            if (!this.ClearAsyncOperations())
            {
                // The box and button are disabled for the whole request so the same text cannot be
                // sent twice or changed mid-send.
                this.txtMessage.Enabled = false;
                this.btnSend.Enabled = false;
                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ct;
                ct = cts.Token;
                this.ctsList.Add(cts); //maintain track of cts
                this.AdjustRefreshMenuItem();

                Core.BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs results = 
                    await Core.BL.Managers.HelpdeskManager.AddMessageTaskAsync(ct, this.txtMessage.Text, LanguageMapper.CurrentLanguage);

                if (!ct.IsCancellationRequested)
                {
                    this.ctsList.Remove(cts);
                }
                // Views are only touched while the fragment is still attached after the await.
                if (this.Activity != null)
                {
                    this.AdjustRefreshMenuItem();

                    if (!ct.IsCancellationRequested)
                    {
                        if (results.Error == null)
                        {
                            // The box is cleared only on success, so after an error the text stays
                            // for another try.
                            this.txtMessage.Text = "";

                            this.messagesAdapter.NotifyDataSetChanged();
                        }
                        else
                        {
                            (this.Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.error_sending_text,results.Error);
                        }
                    }

                    this.txtMessage.Enabled = true;

                    // Re-enabling goes through UpdateSendButton so the button reflects the text
                    // left in the box.
                    this.UpdateSendButton();
                }
            }
       
        }


        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Rejects any host that does not implement IOnlineChatListener, which the close-dialog
            // handler depends on.
            if (!(context is IOnlineChatListener))
            {
                throw new System.NotImplementedException("Helpdeskclient fragments needs to be hosted by a event page implementing the CloseDialogRequested events!");
            }
        }

        #region Handlers

        private void OnMessageTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            this.UpdateSendButton();
        }

        private async void OnSendClick(object sender, EventArgs e)
        {
            Core.Logging.Log("Send message");

            // Stopping the timer while sending keeps a poll from starting during the send; the
            // countdown restarts from 0 afterwards.
            this.VisualizeAsyncBegin();

            await SendMessage();

            this.VisualizeAsyncEnd();
        }
        #endregion
    }
}
