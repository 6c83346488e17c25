/*
 * Base activity that keeps a refresh progress bar in step with a live websocket feed. OnCreate
 * builds a one-second timer, OnResume subscribes to the websocket and settings events, and OnPause
 * closes the socket, unsubscribes and stops the countdown. A settings change calls
 * ToggleWebsocketIfNecesary, which opens or closes the socket based on one setting and on
 * BaseSource.IsLiveBetsWsActive. The websocket hooks do nothing here and are meant to be
 * overridden.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;
using Core.DL;
using System.Timers;

namespace GUIAndroid.Screens {
    public class AutorefreshActivity : SlidingMenuActivity {
        /// <summary>
        /// Created in OnCreate, so the start and stop methods must not run before it.
        /// </summary>
        protected Timer autorefreshTimer;
        protected int autorefreshProgress;
        protected int dataAutorefreshInterval = 10;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            autorefreshTimer = new Timer();
            autorefreshTimer.Interval = 1000;
        }

        protected virtual void InitializeWebsocket() { }

        protected virtual void CloseWebsocket() { }

        /// <summary>
        /// The timer is always disabled. While the websocket is active the bar is left as the
        /// socket mode set it; otherwise progress resets to the interval and the bar is set to
        /// 10000, the top of the support progress range.
        /// </summary>
        protected void StopAutorefreshCountdown() {
            autorefreshTimer.Enabled = false;

            if (BaseSource.IsLiveBetsWsActive) {
                return;
            }

            SetSupportProgressBarVisibility(false);
            autorefreshProgress = dataAutorefreshInterval;
            SetSupportProgress(10000);
        }

        /// <summary>
        /// The timer is enabled even in websocket mode; only the determinate bar reset to zero is
        /// skipped.
        /// </summary>
        protected void StartAutorefreshCountdown() {
            autorefreshTimer.Enabled = true;

            if (BaseSource.IsLiveBetsWsActive) {
                return;
            }

            SetSupportProgressBarVisibility(true);
            SetSupportProgressBarIndeterminate(false);
            autorefreshProgress = 0;
            SetSupportProgress(autorefreshProgress);
        }

        /// <summary>
        /// Enabled with the socket active shows the spinner; enabled without it opens the socket
        /// and starts the countdown; disabled closes any active socket, then starts the countdown.
        /// </summary>
        protected void ToggleWebsocketIfNecesary() {
            if (SettingsManager.IsSettingEnabled(global::b.a(15118))) {
                if (BaseSource.IsLiveBetsWsActive) {
                    SetSupportProgressBarIndeterminate(true);
                    SetSupportProgressBarIndeterminateVisibility(true);
                } else {
                    InitializeWebsocket();
                    StartAutorefreshCountdown();
                }
                return;
            }

            if (BaseSource.IsLiveBetsWsActive) {
                CloseWebsocket();
                SetSupportProgressBarIndeterminateVisibility(false);
            }

            StartAutorefreshCountdown();
        }

        protected virtual void OnWsClosed(object sender, WebSocketType args) { }

        protected virtual void OnWsEstabilished(object sender, WebSocketType args) { }

        protected virtual void OnWsMessage(BetsManager.WebSocketMessageReceivedEventArgs args) { }

        /// <summary>
        /// These are static events, so every handler added in OnResume is removed here to keep one
        /// subscription per resume.
        /// </summary>
        protected override void OnPause() {
            base.OnPause();

            CloseWebsocket();
            BetsManager.WebSocketMessageReceivedEvent -= OnWsMessage;
            BaseSource.WebSocketConnectionLostEvent -= OnWsClosed;
            BaseSource.WebSocketConnectionSetEvent -= OnWsEstabilished;
            StopAutorefreshCountdown();
            SettingsManager.GeneralSettingsChangedEvent -= OnSettingsChanged;
        }

        /// <summary>
        /// Only subscribes; nothing here starts the websocket or the countdown.
        /// </summary>
        protected override void OnResume() {
            base.OnResume();
            BetsManager.WebSocketMessageReceivedEvent += OnWsMessage;
            BaseSource.WebSocketConnectionLostEvent += OnWsClosed;
            BaseSource.WebSocketConnectionSetEvent += OnWsEstabilished;
            SettingsManager.GeneralSettingsChangedEvent += OnSettingsChanged;
        }

        protected void OnSettingsChanged(SettingsManager.GeneralSettings UserSettings) {
            ToggleWebsocketIfNecesary();
        }
    }
}
