/*
 * Checks a remote JSON document for a newer build of the running Android app, then downloads and
 * installs the package or opens the store page. Callers usually run CheckForUpdateByVersionCode
 * first, read UpdateAvailable and UpdateUrl, then call Download, DownloadAndInstall or Install.
 * Progress is reported through the State property and the StateChanged event. A DownloadManager
 * instance, kept in a field, does the actual download and install work. Network checks, update
 * checks and store launching only run when a non-null Context was given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using Android.Content.PM;
using Android.Widget;
using Android.Views;

using Core;
using fastJSON;
namespace GUIAndroid
{
    public class UpdateChecker
    {
        /// <summary>
        /// Update severity. It stays None until a check finds a build number above the installed
        /// version code.
        /// </summary>
        public enum UpdateType
        {
            None,
            Minor,
            Major,
        }

        /// <summary>
        /// Lifecycle reported through StateChanged. Offline paths raise the event with Idle and a
        /// message but do not change the stored state.
        /// </summary>
        public enum StateEnum
        {
            Idle,
            UpdateChecking,
            UpdateChecked,
            UpdateDownloading,
            UpdateDownloaded,
            Installing,
        }
        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event StateChangedEventHandler StateChanged = delegate { };
        public event DownloadProgressChangedEventHandler DownloadProgressChanged = delegate { };

        protected string UserAgent;
        private StateEnum _state;

        /// <summary>
        /// When not null, ReadString sends this value as a "Cud" request header.
        /// </summary>
        public string CudValue;

        public StateEnum State
        {
            get
            {
                return _state;
            }

            // Every assignment raises StateChanged with an empty message, even when the value does
            // not change.
            private set
            {
                _state = value;
                StateChanged(State, "");
            }
        }
        public UpdateType UpdateAvailable
        {
            get
            {
                return this.UpdateUpdateType;
            }
        }

        private String TAG;
        private UpdateType UpdateUpdateType;

        public String UpdateUrl
        {
            get
            {
                return this.MarketUpdateUrl;
            }
        }

        private String MarketUpdateUrl;
        public long actualVersion;
        private DownloadManager DownloadManager;
        public void CancelUpdate()
        {
            if (this.DownloadManager != null)
            {
                 this.DownloadManager.CancelUpdate();
            }
        }

        /// <summary>
        /// The parts are joined with no separator, so "App" and "3" give the user agent "App3".
        /// </summary>
        public void SetUserAgent(string family, string version)
        {
            if (string.IsNullOrWhiteSpace(family))
            {
                throw new InvalidDataException("family");
            }
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new InvalidDataException("version");
            }
            this.UserAgent = family+version;
        }

        private Context ApplicationContext;
        private bool developerMode;
        /// <summary>
        /// A non-null context turns on developerMode. That flag gates IsOnline, the update check
        /// and LaunchMarketDetails. The user agent is the family plus the installed version code,
        /// which is "-1" when the package lookup fails.
        /// </summary>
        public UpdateChecker(Context context, string family)
        {
            this.TAG = "UpdateChecker";
            if (string.IsNullOrWhiteSpace(family))
            {
                throw new InvalidDataException("family");
            }
            this.UpdateUpdateType = UpdateType.None;
            this.ApplicationContext = context;
            if (this.ApplicationContext != null)
            {
                this.developerMode = true;
            }
            this.UserAgent = string.Concat(family, GetVersionCode().ToString());
            this.actualVersion = 0;
        }
        public void ResetState()
        {
            this.State = UpdateChecker.StateEnum.Idle;
        }
        /// <summary>
        /// Returns true once the JSON has been fetched and parsed, whether or not a newer build
        /// exists. It returns false when offline, when there is no context, when the version code
        /// is unknown or when any step fails. Each failure is logged.
        /// </summary>
        public async Task<bool> CheckForUpdateByVersionCode(String url, CancellationToken token)
        {
            if (this.IsOnline())
            {
                if (this.developerMode)
                {
                    int versionCode = this.GetVersionCode();
                    if (versionCode >= 0)
                    {
                        try
                        {
                            this.State = StateEnum.UpdateChecking;
                            try
                            {
                                // ReadString returns null instead of throwing. A failed or
                                // cancelled request then makes the parse or the lookups below
                                // throw, and the outer catch logs that.
                                var resultString = await this.ReadString(url, token);
                                var x = JSON.Parse(resultString) as Dictionary<string, object>;
                                // Unboxing needs each number to be a boxed long. Any other type
                                // throws InvalidCastException, which the outer general catch logs.
                                actualVersion = (long)x["buildVersion"];
                                long minorVersion = (long) x["minorBuildVersion"];
                                try
                                {
                                    // Parse is used only as a validity check. If the value is
                                    // missing, not a string or rejected, UpdateUrl becomes null
                                    // and the check still succeeds.
                                    Android.Net.Uri.Parse((string)x["appUrl"]);
                                    MarketUpdateUrl = (string)x["appUrl"];
                                }
                                catch (Exception)
                                {
                                    MarketUpdateUrl = null;
                                }
                                // Example: with an installed version of 10, a buildVersion of 12
                                // and a minorBuildVersion of 11, the update is Major. A
                                // minorBuildVersion of 9 makes it Minor. A buildVersion of 10 or
                                // less leaves UpdateUpdateType unchanged from any earlier check.
                                if (actualVersion > versionCode)
                                {
                                    if(versionCode < minorVersion)
                                        this.UpdateUpdateType = UpdateType.Major;
                                    else
                                        this.UpdateUpdateType = UpdateType.Minor;
                                }
                                return true;
                            }
                            catch (OperationCanceledException ex)
                            {
                                Logging.Error(TAG, this.TAG, ex.Message);
                            }
                            finally
                            {
                                // This runs on success and on every exception leaving the inner
                                // try, so a started check always ends in UpdateChecked.
                                State = StateEnum.UpdateChecked;
                            }
                        }
                        catch (FormatException ex)
                        {
                            Logging.Error(TAG, this.TAG, ex.Message);
                        }
                        catch (Exception ex)
                        {
                            Logging.Error(TAG, this.TAG, ex.Message);
                        }
                    }
                    else
                    {
                        Logging.Error("Error parsing version number of the current app.", this.TAG);
                    }
                }
                else
                {
                    Logging.Error("Update check is not available.", this.TAG);
                }
            }
            else
            {
                this.StateChanged(StateEnum.Idle, "No network found!");
            }

            return false;
        }

        /// <summary>
        /// Returns -1 only when the package lookup throws NameNotFoundException. The update check
        /// treats a negative result as an unknown version.
        /// </summary>
        public int GetVersionCode()
        {
            try
            {
                return this.ApplicationContext.PackageManager.GetPackageInfo(this.ApplicationContext.PackageName, 0).VersionCode;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException ex)
            {
                Logging.Error(TAG, this.TAG, ex.Message);
            }
            return -1;
        }
        /// <summary>
        /// The DownloadManager is created with its third argument true, unlike Download. Its
        /// progress is forwarded through DownloadProgressChanged. Its completion result moves State
        /// to UpdateDownloaded on success or back to Idle on failure, and InstallStarted moves it
        /// to Installing.
        /// </summary>
        public void DownloadAndInstall(string apkUrl)
        {
            if (this.IsOnline())
            {
                this.DownloadManager = new DownloadManager(this.ApplicationContext, this.UserAgent, true);
                this.DownloadManager.DownloadProgressChanged += (a, b) => this.DownloadProgressChanged((long)a, (long)b);
                this.DownloadManager.DownloadUpdate(apkUrl);
                this.State = StateEnum.UpdateDownloading;
                this.DownloadManager.DownloadCompleted += (a, c) =>
                {
                    if (c)
                    {
                        State = StateEnum.UpdateDownloaded;
                    }
                    else
                    {
                        State = StateEnum.Idle;
                    }
                };
                this.DownloadManager.InstallStarted += (a, b) => { State = StateEnum.Installing; };
            }
            else
            {
                this.StateChanged(StateEnum.Idle, "No network!");
            }
        }
        /// <summary>
        /// Uses the DownloadManager made by an earlier Download or DownloadAndInstall call. State
        /// becomes Installing right after the Install call returns.
        /// </summary>
        public void Install()
        {
            this.DownloadManager.Install();
            State = StateEnum.Installing;
        }
        /// <summary>
        /// Starts a download without subscribing to progress or completion and without changing
        /// State. Install can then be called later.
        /// </summary>
        public void Download(string apkUrl)
        {
            if (this.IsOnline())
            {
                this.DownloadManager = new DownloadManager(this.ApplicationContext, this.UserAgent, false);
                this.DownloadManager.DownloadUpdate(apkUrl);
            }
            else
            {
                this.StateChanged(StateEnum.Idle, "No network!");
            }
        }

        /// <summary>
        /// Reports online if any network returned by GetAllNetworkInfo is connected or connecting.
        /// Without a context, or if the query throws, it reports offline.
        /// </summary>
        public bool IsOnline()
        {
            if (this.developerMode)
            {
                try
                {
                    var conectivityManager = (ConnectivityManager)this.ApplicationContext.GetSystemService(Context.ConnectivityService);
                    var networkInfoList = conectivityManager.GetAllNetworkInfo();
                    for (int i = 0; i < networkInfoList.Length; i++)
                        if (networkInfoList[i].IsConnectedOrConnecting)
                            return true;
                    return false;
                }
                catch (Exception ex)
                {
                    Logging.Error(TAG, TAG, ex.Message);
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Opens the store listing for this app's own package name. When no store app can handle
        /// it, only StateChanged is raised, with Idle and a message.
        /// </summary>
        public void LaunchMarketDetails()
        {
            if (this.developerMode)
            {
                var hasGooglePlay = HasGooglePlayInstalled();
                if (hasGooglePlay)
                {
                    var marketString = "market://details?id=" + this.ApplicationContext.PackageName;
                    var marketIntent = new Intent(Intent.ActionView);
                    marketIntent.SetData(Android.Net.Uri.Parse(marketString));
                    this.ApplicationContext.StartActivity(marketIntent);
                }
                else
                {
                    StateChanged(StateEnum.Idle, "Couldn't find app on Google Play Store!");
                }
            }
        }
        public bool HasGooglePlayInstalled()
        {
            var marketIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=HouseholdInventoryManager&hl=es"));
            List<ResolveInfo> list;
            if ((list = ApplicationContext.PackageManager.QueryIntentActivities(marketIntent, 0).ToList<ResolveInfo>()) != null && list.Count > 0)
            {
                int i = 0;
                while (i < list.Count)
                {
                    if (list[i].ActivityInfo.PackageName.StartsWith("com.android.vending"))
                    {
                        return true;
                    }
                    i++;
                }
            }
            return false;
        }
        public Toast MakeToastFromString(string text)
        {
            return Toast.MakeText(this.ApplicationContext, text, ToastLength.Short);
        }

        /// <summary>
        /// Each call builds a new client with cookies off and sends the user agent plus the
        /// optional Cud header. Any error, including cancellation or a non-success status, is
        /// logged and returns null.
        /// </summary>
        public async Task<string> ReadString(String url, CancellationToken token)
        {
            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseCookies = false;
            using (var httpClient = new HttpClient(httpClientHandler))
            {
                try
                {
                    // ProductHeaderValue needs a valid HTTP token. A user agent with spaces or
                    // similar characters throws here, and the catch turns that into a null result.
                    httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(new ProductHeaderValue(this.UserAgent)));
                    httpClient.DefaultRequestHeaders.Remove("Cud");
                    if (this.CudValue != null)
                    {
                        httpClient.DefaultRequestHeaders.Add("Cud", this.CudValue);
                    }
                    using (var response = await httpClient.GetAsync(url, token))
                    {
                        response.EnsureSuccessStatusCode();
                        return await response.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex)
                {
                    Logging.Error(TAG, this.TAG, ex.Message);
                    return null;
                }
            }
        }
        #region delegates
        public delegate void DownloadProgressChangedEventHandler(long total, long completed);
        public delegate void StateChangedEventHandler(UpdateChecker.StateEnum state, String Message);
        #endregion
    }
}
