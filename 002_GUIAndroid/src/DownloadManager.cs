/*
 * Downloads an update package over HTTP into a fixed file in the app's external files folder and
 * launches the system package installer for it. DownloadUpdate deletes any old file, builds a
 * WebClient with cookie and user-agent headers and starts an asynchronous download. Progress is
 * forwarded through DownloadProgressChanged, and the completion callback sorts the outcome into
 * cancelled, failed or finished. Only a finished download sets _Completed, which Install requires,
 * and the install runs automatically when the constructor's flag was set. DownloadCompleted then
 * reports whether the file is ready.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace GUIAndroid
{
	public class DownloadManager
	{
		public delegate void DownloadProgressChangedEventHandler(long total, long completed);
		/// <summary>
		/// Initialised with an empty handler so it can be raised without a null check.
		/// </summary>
		public event DownloadProgressChangedEventHandler DownloadProgressChanged = (a, b) => { };
		public EventHandler<bool> DownloadCompleted;
		public EventHandler InstallStarted;
		
		private string _url;
		private bool HasError = false;
		private bool _Completed = false;
		private Context context = null;
		
		private string _path;
		private WebClient _client;
		private string _certificateUser;
		private string _userAgent;

		/// <summary>
		/// The package is saved as update.apk in the app's external files folder. With
		/// installWhenCompleted the install starts as soon as the download has finished.
		/// </summary>
		public DownloadManager(Context context, string userAgent, bool installWhenCompleted)
		{
			this.context = context;
			_userAgent = userAgent;
			_path = Path.Combine(context.GetExternalFilesDir(null).Path, "update.apk");
			// HasError holds the install-when-completed flag, and the completion callback reads it
			// to decide whether to call Install automatically.
			HasError = installWhenCompleted;
		}

		public void CancelUpdate()
		{
			// WebClient raises its completion event with Cancelled set after CancelAsync, so the
			// callback deletes the partial file.
			if (_client != null) _client.CancelAsync();
		}
		
		private bool IsConnected()
		{
			try
			{
				ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
				NetworkInfo[] allNetworks = connectivityManager.GetAllNetworkInfo();
				
				// Returns true as soon as any network is connected or connecting. An empty list
				// gives false, and any exception is logged and also treated as offline.
				for(int i = 0; i < allNetworks.Length; i++)
				{
					if(allNetworks[i].IsConnectedOrConnecting)
					{
						return true;
					}
				}
				
				return false;
			}
			catch(Exception ex)
			{
				Core.Logging.Error("IsConnected", _url, ex.Message);
				return false;
			}
		}
		
		private void DeleteFileIfExists()
		{
			try
			{
				// Errors while deleting are swallowed, so a locked or missing file never stops a
				// new download from starting.
				if (File.Exists(_path))
				{
					File.Delete(_path);
				}
			}
			catch(Exception)
			{
			}
		}
		
		public void DownloadUpdate(string sUrl)
		{
			DeleteFileIfExists();
			
			_client = new WebClient();
			_client.Proxy = null;
			_client.Headers.Add("Cookie", _certificateUser);
			_client.Headers.Add("User-Agent", _userAgent);
			
			_client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadProgressChangedCallback);
			_client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompletedCallback);			
			
			// Reset before starting, so Install refuses to run on an earlier file while this
			// download is still in progress.
			_Completed = false;
			
			_client.DownloadFileAsync(new System.Uri(sUrl), _path);
		}
		
		public void Install()
		{
			// Guards against launching the installer on a partial, failed or cancelled download.
			if (!_Completed)
			{
				return;
			}

			Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(_path));
				
			Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
			intent.SetDataAndType(uri, "application/vnd.android.package-archive");

			// NewTask is needed because the stored context may not be an Activity.
			intent.SetFlags(ActivityFlags.NewTask);
			if (InstallStarted != null)
			{
				InstallStarted(this, null);
			}

			context.StartActivity(intent);
		}
		
		private void DownloadProgressChangedCallback(object sender, DownloadProgressChangedEventArgs e)
		{
			DownloadProgressChanged(e.TotalBytesToReceive, e.BytesReceived);
		}

		private void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				DeleteFileIfExists();
			}
			else
			{
				if (e.Error != null)
				{
					// Posting to the main looper shows the error toast on the UI thread.
					using (Handler handler = new Handler(Looper.MainLooper))
					{
						handler.Post(CancelDownloadDiologo);
					}
				}
				else
				{
					_Completed = true;
					if (HasError)
					{
						Install();
					}
				}
			}

			// Raised for every outcome. The flag is false after cancellation or error and true
			// only after a finished download.
			if (DownloadCompleted != null)
			{
				DownloadCompleted(this, _Completed);
			}
		}
		
		private void CancelDownloadDiologo()
		{
			Toast.MakeText(context, Resource.String.sErrorDownload, ToastLength.Long).Show();
		}
	}
}
