/*
 * Serves as a base activity that, on every resume, stores the current time as a Unix timestamp in
 * default shared preferences and applies the keep-screen-on preference. Errors appear in one
 * AlertDialog at a time: ShowErrorDetails rebuilds it only when its texts change or no dialog is
 * showing, and its overloads turn resource ids or a CallError into text first. The last texts
 * survive activity recreation through the saved-state bundle, while the dialog itself is dropped
 * in OnStop. Any exception thrown by an analytics call is swallowed.
 */
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Net;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Views;
using Core.BL.Managers;
using Core.CoreUtils;
using Core.DL;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// OnCreate must run before CheckInternetConnection or the CallError overload, since both read
    /// cm.
    /// </summary>
    public class ErrorDialogActivity : AppCompatActivity
    {
        #region Members

        /// <summary>
        /// The dialog on screen, or null; at most one is kept, because every new dialog first goes
        /// through HideErrorDetails.
        /// </summary>
        protected AlertDialog alertDialog;

        protected ConnectivityManager cm;

        /// <summary>
        /// These three texts belong to the most recently built dialog, and ShowErrorDetails
        /// compares them to avoid showing the same error twice; they round-trip through the
        /// instance-state bundle under their own field names.
        /// </summary>
        protected string lastGeneralErrorDescription;

        protected string lastDetailsErrorDescription;

        protected string lastErrorReport;

        #endregion

        #region Constants

        /// <summary>
        /// Shared-preferences key under which OnResume stores the Unix timestamp of the latest
        /// resume.
        /// </summary>
        public const string LAST_ACTIVITY_TIMESTAMP = "LAST_ACTIVITY_TIMESTAMP";

        #endregion

        #region Overriden Methods

        protected override void OnResume()
        {
            base.OnResume();

            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(this);

            // Apply updates the in-memory preferences at once and writes to disk asynchronously,
            // so the timestamp is refreshed every time any subclass returns to the foreground.
            sharedPreferences.Edit().PutLong(LAST_ACTIVITY_TIMESTAMP, Utils.ConvertToUnixTimestamp(DateTime.UtcNow)).Apply();

            // The flag is set or cleared on each resume, so a preference changed elsewhere takes
            // effect when this screen returns; a missing key counts as false.
            if (sharedPreferences.GetBoolean(PreferencesManager.KEEP_SCREEN_ON_KEY, false))
                Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            else
                Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // cm is assigned here and nowhere else.
            cm = (ConnectivityManager)GetSystemService(ConnectivityService);

            // Only the texts are restored, not the dialog, so after recreation alertDialog is null
            // and a repeated call with the same texts still shows the dialog.
            if (savedInstanceState != null)
            {
                lastGeneralErrorDescription = savedInstanceState.GetString("lastGeneralErrorDescription");
                lastDetailsErrorDescription = savedInstanceState.GetString("lastDetailsErrorDescription");
                lastErrorReport = savedInstanceState.GetString("lastErrorReport");
            }
        } 

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Null values are stored unchanged, so an activity that never showed an error restores
            // nulls.
            outState.PutString("lastGeneralErrorDescription", lastGeneralErrorDescription);
            outState.PutString("lastDetailsErrorDescription", lastDetailsErrorDescription);
            outState.PutString("lastErrorReport", lastErrorReport);
            base.OnSaveInstanceState(outState);
        }

        protected override void OnStop()
        {
            base.OnStop();

            // Clearing the field here means the first ShowErrorDetails after a restart shows its
            // dialog even for identical texts.
            if (alertDialog != null)
            {
                alertDialog.Dismiss();
                alertDialog = null;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns true as soon as any network reports connected or connecting; an empty list
        /// leaves it false. With showNotification, an offline result also shows the
        /// internet-connection error with empty details, so only the general text appears.
        /// </summary>
        protected bool CheckInternetConnection(bool showNotification)
        {
            bool isOnline = false;

            var networkInfos = cm.GetAllNetworkInfo();
            for (var i = 0; i < networkInfos.Length; i++)
            {
                if (networkInfos[i].IsConnectedOrConnecting)
                {
                    isOnline = true;
                    break;
                }
            }

            if (!isOnline && showNotification)
                ShowErrorDetails(Resource.String.error_internetConnection, "");


            return isOnline;
        }

        public void ShowErrorDetails(string generalErrorDescription,
                                   string detailsErrorDescription,
                                   string errorReport = null,
            System.Action retryAction = null)
        {
            // Identical texts while a dialog is still showing make the call do nothing; any
            // difference, or no dialog, rebuilds it. For example, two identical timeout errors in
            // a row produce one dialog unless the user dismissed the first.
            if (lastGeneralErrorDescription != generalErrorDescription ||
                lastDetailsErrorDescription != detailsErrorDescription ||
                lastErrorReport != errorReport ||
                alertDialog == null)
            {
                // Removes the older dialog first so two error dialogs never stack.
                HideErrorDetails();
                using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
                {
                    builder.SetTitle(Resource.String.warning);

                    // Blank details show only the general text; otherwise both are joined, e.g.
                    // "Login failed" and "Check password" give "Login failed \n Check password".
                    if (!string.IsNullOrWhiteSpace(detailsErrorDescription))
                        builder.SetMessage(string.Format("{0} \n {1}", generalErrorDescription, detailsErrorDescription));
                    else
                        builder.SetMessage(generalErrorDescription);
                    // A retry action adds Retry alongside OK; without one there is only OK, whose
                    // handler does nothing beyond closing the dialog.
                    if (retryAction != null)
                    {
                        builder.SetPositiveButton(GetString(Resource.String.retry), (delegate { retryAction(); }));
                        builder.SetNegativeButton(GetString(Resource.String.ok), delegate { });
                    }
                    else
                        builder.SetNegativeButton(GetString(Resource.String.ok), delegate { });

                    // Report appears only for a non-blank report; pressing it sends that single
                    // report and, once the send completes, logs an analytics event, resuming on
                    // the captured context because of ConfigureAwait(true).
                    if (!string.IsNullOrWhiteSpace(errorReport))
                        builder.SetNeutralButton(GetString(Resource.String.report), (async delegate { await ErrorReportingManager.SendErrorReport(CancellationToken.None, new[] { errorReport }).ConfigureAwait(true); TriggerAnalyticsEvent(GAService.GAEventCategory.ErrorMessage, "sendErrorMessage");}));

                    // Stored before Create so the duplicate check compares against the dialog
                    // about to be shown.
                    lastGeneralErrorDescription = generalErrorDescription;
                    lastErrorReport = errorReport;
                    lastDetailsErrorDescription = detailsErrorDescription;

                    alertDialog = builder.Create();

                    alertDialog.Show();

                    // The handler is attached after Show(), and any dismissal, including
                    // HideErrorDetails and OnStop, clears the field and sends a "Dismiss" event.
                    // The handler clears the field only while it still refers to this dialog.
                    var shownDialog = alertDialog;
                    alertDialog.DismissEvent += (a, b) =>
                    {
                        if (alertDialog == shownDialog)
                            alertDialog = null;
                        TriggerAnalyticsEvent(GAService.GAEventCategory.ErrorMessage, "Dismiss");
                    };

                    // Logged once per dialog actually built, since ignored duplicates never reach
                    // this point.
                    TriggerAnalyticsEvent(GAService.GAEventCategory.ErrorMessage, "Error Message");
                }
            }

        }

        /// <summary>
        /// Both ids become text and an empty report is passed, so these dialogs never get a Report
        /// button.
        /// </summary>
        public void ShowErrorDetails(int generalErrorDescriptionRes,
                                   int messageId,
            System.Action retryAction = null)
        {
            ShowErrorDetails(GetString(generalErrorDescriptionRes), GetString(messageId), "", retryAction);
        }


        /// <summary>
        /// Only the title comes from a resource; the message is used as given, again with no Report
        /// button.
        /// </summary>
        public void ShowErrorDetails(int generalErrorDescriptionRes,
                                    string message,
            System.Action retryAction = null)
        {
            ShowErrorDetails(GetString(generalErrorDescriptionRes), message, "", retryAction);
        }

        /// <summary>
        /// Resolves the title and lets the CallError overload choose the details text.
        /// </summary>
        public void ShowErrorDetails(int generalErrorDescriptionRes,
                                    CallError callError,
            System.Action retryAction = null)
        {

            ShowErrorDetails(GetString(generalErrorDescriptionRes), callError, retryAction);
        }

        public void ShowErrorDetails(string generalErrorDescription,
                                     CallError callError,
            System.Action retryAction = null)
        {
            // Placeholder {0} takes the short description and {2} the numeric code passed third.
            // The "errorCode" string passed second is not used by this format.
            string errDetails = "Error #: {2} \nError short description: {0} ";

            // An error type matched by no case below shows no dialog at all.
            var errorType = callError.ErrorType;

            switch (errorType)
            {
                case CallError.ErrorTypes.BL:
                    // Codes 507 and 600 get dedicated texts instead of the numbered format, and
                    // 600 passes a null report, so it never offers Report. Any other BL code, e.g.
                    // 42, gives "Error #: 42 \nError short description: " followed by the
                    // invalid-login text.
                    if (callError.Code == 507)
                    {
                        ShowErrorDetails(generalErrorDescription, GetString(Resource.String.error_invalidLogin), callError.ErrorReport, retryAction);
                    }
                    else if (callError.Code == 600)
                    {
                        ShowErrorDetails(generalErrorDescription, GetString(Resource.String.error_licenseReadOnlyMaximumExceeded), null, retryAction);
                    }
                    else
                    {
                        ShowErrorDetails(generalErrorDescription, string.Format(errDetails, GetString(Resource.String.error_invalidLogin), GetString(Resource.String.errorCode), callError.Code), callError.ErrorReport, retryAction);
                    }
                    break;
                case CallError.ErrorTypes.API:
                    // API errors always use the numbered format with the HTTP communication text
                    // and keep the call's report.
                    ShowErrorDetails(generalErrorDescription, string.Format(errDetails, GetString(Resource.String.error_communicationErrorHttp), GetString(Resource.String.errorCode), callError.Code), callError.ErrorReport, retryAction);
                    break;
                case CallError.ErrorTypes.Network:
                    // The device's own connectivity is checked first: with no connected active
                    // network the user sees the internet-connection message whatever the code,
                    // with no Report button and no analytics event.
                    if (cm.ActiveNetworkInfo != null
                        && cm.ActiveNetworkInfo.IsConnected)
                    {
                        // Codes 2 and 3 show the unreachable and timeout texts with no report;
                        // every connected-network branch also logs a NetworkFailure event naming
                        // its case.
                        if (callError.Code == 2)
                        {
                            ShowErrorDetails(generalErrorDescription, GetString(Resource.String.error_networkUnreachable), "", retryAction);
                            TriggerAnalyticsEvent(GAService.GAEventCategory.NetworkFailure, "ErrorType: Network;Error Code 2");
                        }
                        else if (callError.Code == 3)
                        {
                            ShowErrorDetails(generalErrorDescription, GetString(Resource.String.error_networkTimeout), "", retryAction);
                            TriggerAnalyticsEvent(GAService.GAEventCategory.NetworkFailure, "ErrorType: Network;Error Code 3");
                        }
                        else
                        {
                            ShowErrorDetails(generalErrorDescription, string.Format(errDetails, GetString(Resource.String.error_communicationErrorNetwork), GetString(Resource.String.errorCode), callError.Code), callError.ErrorReport, retryAction);
                            TriggerAnalyticsEvent(GAService.GAEventCategory.NetworkFailure, "ErrorType: Network");
                        }
                    }
                    else
                    {
                        ShowErrorDetails(generalErrorDescription, GetString(Resource.String.error_internetConnection), "", retryAction);
                    }
                    break;
                case CallError.ErrorTypes.Unknown:
                    // Unknown errors use the same numbered format with the unknown-communication
                    // text.
                    ShowErrorDetails(generalErrorDescription, string.Format(errDetails, GetString(Resource.String.error_communicationErrorUnknown), GetString(Resource.String.errorCode), callError.Code), callError.ErrorReport, retryAction);
                    break;
                // Internal (reply parsing) errors never offer retry, whatever retryAction was passed.
                case CallError.ErrorTypes.Parse:
                    ShowErrorDetails(generalErrorDescription, string.Format(errDetails, GetString(Resource.String.error_operationFailed), GetString(Resource.String.errorCode), callError.Code), callError.ErrorReport, null);
                    break;
            }
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Hides the error details.
        /// </summary>
        public void HideErrorDetails()
        {
            // Runs before every new dialog is built; a repeated call finds the field null and does
            // nothing.
            if (alertDialog != null)
            {
                alertDialog.Dismiss();
                alertDialog = null;
            }
        }

        #endregion


        #region Analytics

        public void SetAnalyticsScreen(string sScreenName)
        {
            // Any exception from the analytics service is caught and ignored, so a tracking
            // failure never reaches the caller; the two methods below do the same.
            try
            {
                GAService.GetGASInstance().Track_App_Page(sScreenName);
            }
            catch (Exception)
            {
            }
        }

        public void TriggerAnalyticsEvent(string sCategory, string sEvent)
        {
            try
            {
                GAService.GetGASInstance().Track_App_Event(sCategory, sEvent);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports the exception object itself to analytics; an error while reporting it is
        /// swallowed too.
        /// </summary>
        public void LogAnalyticsException(Exception ex)
        {
            try
            {
                GAService.GetGASInstance().Track_App_Exception(ex);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
