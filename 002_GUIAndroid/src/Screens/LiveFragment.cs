/*
 * Provides a base for live-data fragments that runs a timed auto-refresh countdown on the host
 * activity's progress bar and can switch to a websocket feed instead. OnResume subscribes handlers
 * to static websocket and settings events, reads the refresh interval from preferences and starts
 * the countdown. OnPause closes the socket, removes the same four handlers and stops the
 * countdown. When general settings change, ToggleWebsocketIfNecesary chooses between an active
 * socket, shown by an indeterminate bar, and the timed countdown. The websocket methods are empty
 * hooks that subclasses override.
 */
namespace GUIAndroid.Screens
{
    using System;
    using System.Collections.Generic;
    using Android.Content;
    using Android.OS;
    using Android.Preferences;
    using Android.Support.V4.App;
    using Android.Support.V4.Widget;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;
    using Core.BL;
    using Core.BL.Managers;
    using Core.DL;
    using fastJSON;

    public class LiveFragment : GUIAndroid.Screens.AutoRefreshableFragment
    {
        protected bool isVisible;
        protected const long CACHE_TIMEOUT = 300;
        protected DateTime? dataTimestamp;
        protected Dictionary<long, SportType> cache;

        public LiveFragment()
        {
            // Stays false until OnResume sets it, and OnPause sets it back to false.
            isVisible = false;
            cache = new Dictionary<long, SportType>();
        }

        protected void AdjustAutorefreshProgress()
        {
            if (Activity != null)
            {
                (Activity as SlidingMenuActivity).SetSupportProgress((int)(10000 * autorefreshProgress / dataAutorefreshInterval));
            }
        }

        protected void stopAutorefreshCountdown()
        {
            if (Activity != null)
            {
                (Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(false);
            }
            autorefreshTimer.Enabled = false;
            // Progress is set to the full interval so that it agrees with the full bar (10000) set
            // just below.
            autorefreshProgress = dataAutorefreshInterval;
            if (Activity != null)
            {
                (Activity as SlidingMenuActivity).SetSupportProgress(10000);
            }
        }

        protected void startAutorefreshCountdown()
        {
            if (Activity != null)
            {
                (Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(true);
            }

            autorefreshTimer.Enabled = true;
            // Resets the count so the next cycle starts from an empty bar.
            autorefreshProgress = 0;
            if (Activity != null)
            {
                (Activity as SlidingMenuActivity).SetSupportProgress((int)autorefreshProgress);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // These events are static, so the handlers added here must be removed in OnPause;
            // otherwise the paused fragment would stay referenced and keep receiving callbacks.
            BetsManager.WebSocketMessageReceivedEvent += OnWsMessage;
            BaseSource.WebSocketConnectionLostEvent += OnWsClosed;
            BaseSource.WebSocketConnectionSetEvent += OnWsEstabilished;
            SettingsManager.GeneralSettingsChangedEvent += OnSettingsChanged;
            isVisible = true;
            // The interval is stored as a string preference, and its default comes from an integer
            // resource converted to text; int.Parse throws if the stored text is not an integer.
            // It is read on every resume, so a changed preference applies when the fragment
            // returns.
            dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(base.Context).GetString(
                GetString(Resource.String.live_autorefresh),
                Resources.GetInteger(Resource.Integer.main_data_autorefresh_interval).ToString()
                ));

            startAutorefreshCountdown();
        }

        public override void OnPause()
        {
            base.OnPause();

            // The socket is closed on every pause, before its handlers are removed.
            CloseWebsocket();
            BetsManager.WebSocketMessageReceivedEvent -= OnWsMessage;
            BaseSource.WebSocketConnectionLostEvent -= OnWsClosed;
            BaseSource.WebSocketConnectionSetEvent -= OnWsEstabilished;
            isVisible = false;
            stopAutorefreshCountdown();
            SettingsManager.GeneralSettingsChangedEvent -= OnSettingsChanged;
        }

        protected void OnSettingsChanged(SettingsManager.GeneralSettings UserSettings)
        {
            ToggleWebsocketIfNecesary();
        }

        /// <summary>
        /// Does nothing by default; subclasses supply the socket handling through these five hooks.
        /// </summary>
        protected virtual void InitializeWebsocket()
        {
        }

        protected virtual void CloseWebsocket()
        {
        }

        protected virtual void OnWsClosed(Object sender, WebSocketType args)
        {
        }

        protected virtual void OnWsEstabilished(Object sender, WebSocketType args)
        {
        }

        protected virtual void OnWsMessage(BetsManager.WebSocketMessageReceivedEventArgs args)
        {
        }

        protected void ToggleWebsocketIfNecesary()
        {
            // With the setting off, or with it on but no socket active yet, the timed countdown
            // keeps running; with the setting off, an active socket is closed first. With the
            // setting on, an active socket replaces the countdown with the indeterminate bar and
            // returns early.
            if (SettingsManager.IsSettingEnabled(AppConsts.LiveBetsWsSettingKey))
            {
                if (BaseSource.IsLiveBetsWsActive)
                {
                    if (Activity != null)
                    {
                        // Checks the cast result as well, since the host activity might not be a
                        // SlidingMenuActivity.
                        if (Activity as SlidingMenuActivity != null)
                        {
                            (Activity as SlidingMenuActivity).SetSupportProgressBarIndeterminate(true);
                            (Activity as SlidingMenuActivity).SetSupportProgressBarIndeterminateVisibility(true);
                        }
                    }
                    return;
                }
                InitializeWebsocket();
                StartAutorefreshCountdown();
            }
            else
            {
                if (BaseSource.IsLiveBetsWsActive)
                {
                    CloseWebsocket();
                    // Hides the indeterminate indicator that was shown while the socket was
                    // active, before the timed countdown takes over again.
                    if (Activity as SlidingMenuActivity != null)
                        (Activity as SlidingMenuActivity).SetSupportProgressBarIndeterminateVisibility(false);
                }
                StartAutorefreshCountdown();
            }
        }
    }
}
