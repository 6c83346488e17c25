/*
 * Runs as the Android application object. At startup it loads local settings, restores a saved CUD
 * value and the core server and source lists into BaseSource, and hooks three unhandled-exception
 * events. Servers come from a JSON file in the external files directory when one is present,
 * otherwise from settings. On the settings path it also starts PeriodicTasksService with two
 * actions when the active segment Id isn't 0. OnSourcesSynchronized writes the lists back, and
 * each crash handler falls back from HockeyApp to Google Analytics to SendCrashMail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Telephony;
using Core.BL.Managers;
using Core.DL;
using fastJSON;
using GUIAndroidService;

namespace GUIAndroid
{
	[Application]
	public class GuiApp : Application
	{
		/// <summary>
		/// Set in OnCreate, so it stays null until the application object has been created.
		/// </summary>
		private static GuiApp current;

		private const string AppCode = "BCMAL";

		public static GuiApp Current
		{
			get
			{
				return current;
			}
			set
			{
				current = value;
			}
		}

		public string GetUserAgent()
		{
			return global::b.a(12655);
		}

		public GuiApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Starts an intent whose extras carry the app version, the device name, and the message
		/// and stack trace of both exceptions. Name and version keep a placeholder if their lookup
		/// throws, while a null ex or exInitial aborts inside the outer try. NewTask is required
		/// because the activity is started from the application context.
		/// </summary>
		protected void SendCrashMail(Exception ex, Exception exInitial)
		{
			try
			{
				Intent intent = new Intent(global::b.a(12645));
				string deviceName = global::b.a(12622);
				string version = global::b.a(12622);
				try
				{
					deviceName = getDeviceName();
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
				try
				{
					PackageInfo info = PackageManager.GetPackageInfo(PackageName, 0);
					version = string.Format(global::b.a(12618), info.VersionName, info.VersionCode);
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
				intent.PutExtra(global::b.a(12636), string.Format(global::b.a(12582), version, deviceName, ex.Message, ex.StackTrace, exInitial.Message, exInitial.StackTrace));
				intent.PutExtra(global::b.a(12555), new string[] { global::b.a(12524) });
				intent.PutExtra(global::b.a(12531), string.Format(global::b.a(12502), deviceName));
				intent.SetType(global::b.a(12451));
				intent.SetFlags(ActivityFlags.NewTask);
				StartActivity(intent);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Stores the CUD under the key RestoreCud reads, so the value survives a restart; failures
		/// are ignored.
		/// </summary>
		protected void OnCudValueReceived(object sender, BaseSource.CudEventArgs e)
		{
			try
			{
				SettingsManager.localSettings.PutValue(global::b.a(12464), e.CUD).Commit();
			}
			catch (Exception)
			{
			}
		}

		public override void OnCreate()
		{
			Intent serviceIntent = null;

			base.OnCreate();
			string settingsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), global::b.a(12390));
			// Settings must be ready before RestoreCud, RestoreServers and the handlers that read
			// or write them run.
			SettingsManager.localSettings.Initialize(settingsPath, true);
			Current = this;
			BaseSource.CudValueReceived += OnCudValueReceived;
			AndroidEnvironment.UnhandledExceptionRaiser += OnAndroidUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;
			TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
			BaseSource.SetUserAgent(global::b.a(12655), GetVersionCode().ToString());
			BaseSource.SourcesSyncronized += OnSourcesSynchronized;
			RestoreCud();

			// GetExternalFilesDir can return null when external storage is unavailable, and the
			// null path then falls through to the settings branch.
			Java.IO.File appFilesDir = GetExternalFilesDir(null);
			string serversFile = appFilesDir != null ? string.Concat(appFilesDir.Path, global::b.a(12428)) : null;
			if (serversFile != null && File.Exists(serversFile))
			{
				// The file must hold a JSON array, and entries for which FromJSON returns null are
				// dropped. CoreIPs is replaced even if the result is empty, and this branch
				// neither reads settings nor starts the service.
				object parsed = JSON.Parse(File.ReadAllText(serversFile));
				List<CoreServer> servers = new List<CoreServer>();
				foreach (object item in parsed as List<object>)
				{
					CoreServer server = CoreServer.FromJSON(item);
					if (server != null)
					{
						servers.Add(server);
					}
				}
				BaseSource.CoreIPs = servers.ToArray();
			}
			else
			{
				RestoreServers();
				if (SegmentsManager.ActiveSegment.Id != 0)
				{
					serviceIntent = new Intent(ApplicationContext, typeof(PeriodicTasksService));
					serviceIntent.SetAction(global::b.a(13631));
					StartService(serviceIntent);
					serviceIntent = new Intent(ApplicationContext, typeof(PeriodicTasksService));
					serviceIntent.SetAction(global::b.a(13644));
					StartService(serviceIntent);
				}
			}

			// Ignores the new segment and starts both actions on every change, whichever branch
			// ran at startup and whatever the segment Id.
			SegmentsManager.ActiveSegmentChangedEvent += segment =>
			{
				serviceIntent = new Intent(ApplicationContext, typeof(PeriodicTasksService));
				serviceIntent.SetAction(global::b.a(13631));
				StartService(serviceIntent);
				serviceIntent = new Intent(ApplicationContext, typeof(PeriodicTasksService));
				serviceIntent.SetAction(global::b.a(13644));
				StartService(serviceIntent);
			};
			HelpdeskManager.deviceId = GetDeviceId(this);
		}

		public int GetVersionCode()
		{
			try
			{
				return PackageManager.GetPackageInfo(PackageName, 0).VersionCode;
			}
			catch (PackageManager.NameNotFoundException e)
			{
				Core.Logging.Error(global::b.a(12409), e.Message);
			}
			return -1;
		}

		private void RestoreCud()
		{
			try
			{
				string cud = SettingsManager.localSettings.GetString(global::b.a(12464), null);
				if (cud != null)
				{
					BaseSource.CUD = cud;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Separate try blocks let the sources restore even when the servers fail. An entry that
		/// makes JSON.Parse throw abandons the whole server list and leaves CoreIPs unchanged.
		/// </summary>
		private void RestoreServers()
		{
			try
			{
				string[] stored = SettingsManager.localSettings.GetStringList(global::b.a(12377), new List<string>()).ToArray();
				List<CoreServer> servers = new List<CoreServer>();
				for (int i = 0; i < stored.Length; i++)
				{
					CoreServer server = CoreServer.FromJSON(JSON.Parse(stored[i]));
					if (server != null)
					{
						servers.Add(server);
					}
				}
				// Only a non-empty result overwrites CoreIPs, so an empty store keeps BaseSource's
				// current list; CoreSources below follows the same rule.
				if (servers.Count() > 0)
				{
					BaseSource.CoreIPs = servers.ToArray();
				}
			}
			catch (Exception)
			{
			}
			try
			{
				string[] sources = SettingsManager.localSettings.GetStringList(global::b.a(12369), new List<string>()).ToArray();
				if (sources.Count() > 0)
				{
					BaseSource.CoreSources = sources;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Saves both lists in one Commit under the keys RestoreServers reads. Each server is cast
		/// to CommonCoreServer while ToArray enumerates, and if that throws, Commit is never
		/// reached.
		/// </summary>
		private void OnSourcesSynchronized(object sender, EventArgs e)
		{
			try
			{
				CoreServer[] servers = BaseSource.CoreIPs;
				IEnumerable<string> serversJson = servers.Select(server => ((CommonCoreServer)server).ToJSON());
				SettingsManager.localSettings.PutStringList(global::b.a(12369), BaseSource.CoreSources).PutStringList(global::b.a(12377), serversJson.ToArray()).Commit();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// With manufacturer "Maker" and model "Maker X1" this returns "Maker X1". A model of "X1"
		/// gives the manufacturer, a separator string and "X1". The prefix test is case-sensitive.
		/// </summary>
		public string getDeviceName()
		{
			string manufacturer = Build.Manufacturer;
			string model = Build.Model;
			if (model.StartsWith(manufacturer))
			{
				return model;
			}
			return manufacturer + global::b.a(12329) + model;
		}

		/// <summary>
		/// Formats the OS release, a UUID, the device name, the screen size and the CPU ABI into
		/// one string. The UUID's high half hashes a Settings.Secure value. Its low half combines
		/// the device id hash, shifted left 32 bits, with the SIM serial hash, and empty strings
		/// stand in when telephony gives nothing. A screen failure keeps a placeholder, and any
		/// other failure returns the initial default.
		/// </summary>
		private string GetDeviceInfo(Context context)
		{
			string result = global::b.a(12331);
			try
			{
				string deviceId = string.Empty;
				string simSerial = string.Empty;
				TelephonyManager telephony = (TelephonyManager)ApplicationContext.GetSystemService(global::b.a(12347));
				if (telephony != null)
				{
					if (!string.IsNullOrEmpty(telephony.DeviceId))
					{
						deviceId = telephony.DeviceId;
					}
					if (!string.IsNullOrEmpty(telephony.SimSerialNumber))
					{
						simSerial = telephony.SimSerialNumber;
					}
				}
				string uuid = new Java.Util.UUID((long)Android.Provider.Settings.Secure.GetString(ApplicationContext.ContentResolver, global::b.a(12337)).GetHashCode(), (long)deviceId.GetHashCode() << 32 | simSerial.GetHashCode()).ToString();
				string screen = global::b.a(12298);
				try
				{
					Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
					screen = string.Format(global::b.a(12288), metrics.WidthPixels, metrics.HeightPixels, (int)metrics.DensityDpi);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e.Message);
				}
				result = string.Format(global::b.a(12308), Build.VERSION.Release, uuid, getDeviceName(), screen, Build.CpuAbi);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
			}
			return result;
		}

		/// <summary>
		/// Calls GetDeviceInfo only when the permission is granted. Otherwise, or if the check
		/// throws, it returns the same default GetDeviceInfo starts from.
		/// </summary>
		public string GetDeviceId(Context context)
		{
			string result = global::b.a(12331);
			try
			{
				if (ContextCompat.CheckSelfPermission(context, global::b.a(13297)) == Permission.Granted)
				{
					return GetDeviceInfo(context);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
			}
			return result;
		}

		/// <summary>
		/// Google Analytics is tried only if the HockeyApp trace throws. SendCrashMail runs only if
		/// the analytics call throws too, and receives the trace error along with the original
		/// exception.
		/// </summary>
		private void OnAndroidUnhandledException(object sender, RaiseThrowableEventArgs e)
		{
			try
			{
				HockeyApp.TraceWriter.WriteTrace(e.Exception);
			}
			catch (Exception traceError)
			{
				try
				{
					GAService.GetGASInstance().Track_App_Exception(e.Exception);
				}
				catch (Exception)
				{
					SendCrashMail(traceError, e.Exception);
				}
			}
			// Set whatever the outcome, so the runtime does not go on to treat the throwable as
			// unhandled.
			e.Handled = true;
		}

		/// <summary>
		/// Follows the same chain, but this event cannot be marked handled, and the as cast yields
		/// null when the thrown object isn't an Exception.
		/// </summary>
		private void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				HockeyApp.TraceWriter.WriteTrace(e.ExceptionObject);
			}
			catch (Exception traceError)
			{
				try
				{
					GAService.GetGASInstance().Track_App_Exception(e.ExceptionObject as Exception);
				}
				catch (Exception)
				{
					SendCrashMail(traceError, e.ExceptionObject as Exception);
				}
			}
		}

		/// <summary>
		/// Follows the same chain for exceptions from faulted tasks that were never observed.
		/// </summary>
		private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			try
			{
				HockeyApp.TraceWriter.WriteTrace(e.Exception);
			}
			catch (Exception traceError)
			{
				try
				{
					GAService.GetGASInstance().Track_App_Exception(e.Exception);
				}
				catch (Exception)
				{
					SendCrashMail(traceError, e.Exception);
				}
			}
		}
	}
}
