/*
 * Keeps one process-wide GeneralSettings instance and tells subscribers about it through
 * GeneralSettingsChangedEvent. The event is raised when the type first initializes, whenever
 * SegmentsManager reports an active-segment change, and on UpdateGeneralSettings calls.
 * GeneralSettings holds a string-keyed dictionary of app flags and numbers, seeded with defaults,
 * plus three favorites sums whose getters depend on the active segment. IsSettingEnabled and
 * UpdateAccountInfoInterval read that dictionary, and the interval setter writes it back.
 */
namespace Core.BL.Managers
{
    using Core.DAL;
    using Core.DL;
    using fastJSON;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public static class SettingsManager
    {
        public static LocalSettings localSettings = new LocalSettings();
        /// <summary>
        /// Starting with an empty delegate means the invocation list has an entry even before any
        /// handler subscribes.
        /// </summary>
        public static event UserSettingsChangedEventHandler GeneralSettingsChangedEvent = delegate { };
        private static GeneralSettings currentUserSettings = new GeneralSettings();
        /// <summary>
        /// Both fallbacks are 300000, which matches the dictionary's default of 300 multiplied by
        /// 1000 in the UpdateAccountInfoInterval getter.
        /// </summary>
        private static long updateSettingsInterval = 300000L;
        private static long updateAccountInfoInterval = 300000L;

        /// <summary>
        /// The static constructor runs before first use of the class, so subscribers attached
        /// before then miss the first raise. InitManager's task is not awaited here.
        /// </summary>
        static SettingsManager()
        {
            SegmentsManager.ActiveSegmentChangedEvent += _SegmentsManager_ActiveSegmentChangedEvent;
            InitManager();
        }

        /// <summary>
        /// The handler is async void, so callers of the segment event cannot await it. It re-raises
        /// the settings event with the same CurrentUserSettings instance.
        /// </summary>
        private static async void _SegmentsManager_ActiveSegmentChangedEvent(Segment OldSegment)
        {
            await InitManager();
        }

        /// <summary>
        /// Contains no await, so the body runs synchronously and the returned task is already
        /// complete.
        /// </summary>
        public static async Task InitManager()
        {
            if (GeneralSettingsChangedEvent != null)
            {
                GeneralSettingsChangedEvent(CurrentUserSettings);
            }
        }

        /// <summary>
        /// Returns false for a missing key or any non-bool value. For example,
        /// "NotificationsInterval" holds the int 600, so asking about it gives false rather than
        /// throwing.
        /// </summary>
        public static bool IsSettingEnabled(string SettingKey)
        {
            if ((CurrentUserSettings == null) || (!CurrentUserSettings.CurrentAppSettings.ContainsKey(SettingKey) || !(CurrentUserSettings.CurrentAppSettings[SettingKey] is bool)))
            {
                return false;
            }
            return ((bool) CurrentUserSettings.CurrentAppSettings[SettingKey]);
        }

        /// <summary>
        /// Forwards the token and md to the data-layer SettingsManager with null as the third
        /// argument. The result is returned to the caller and is not stored in CurrentUserSettings.
        /// </summary>
        public static async Task<GeneralSettings> GetUserSettingsTaskAsync(CancellationToken token, long md)
        {
            return (await Core.DAL.SettingsManager.GetUserSettingsTaskAsync(token, md, null));
        }

        public static void UpdateGeneralSettings(GeneralSettings NewSettings)
        {
            if (GeneralSettingsChangedEvent != null)
            {
                GeneralSettingsChangedEvent(CurrentUserSettings);
            }
        }

        public static GeneralSettings CurrentUserSettings
        {
            get
            {
                return currentUserSettings;
            }
        }

        /// <summary>
        /// Returns the field directly; the "UpdateSettingsInterval" dictionary entry is not read
        /// here.
        /// </summary>
        public static long UpdateSettingsInterval
        {
            get
            {
                return updateSettingsInterval;
            }
            private set
            {
                updateSettingsInterval = value;
            }
        }

        public static long UpdateAccountInfoInterval
        {
            get
            {
                if (!CurrentUserSettings.CurrentAppSettings.ContainsKey("UpdateAccountInfoInterval"))
                {
                    return updateAccountInfoInterval;
                }
                // The dictionary holds seconds, and the value is multiplied by 1000.
                // Convert.ToInt64 accepts the boxed int default, so 300 gives 300000.
                return (Convert.ToInt64(CurrentUserSettings.CurrentAppSettings["UpdateAccountInfoInterval"]) * 0x3e8L);
            }
            // Writes the field and mirrors value / 1000 into the dictionary using long integer
            // division. For example, 1500 is stored as 1, and the getter then reports 1000.
            private set
            {
                updateAccountInfoInterval = value;
                if (!CurrentUserSettings.CurrentAppSettings.ContainsKey("UpdateAccountInfoInterval"))
                {
                    CurrentUserSettings.CurrentAppSettings.Add("UpdateAccountInfoInterval", value / 0x3e8L);
                }
                else
                {
                    CurrentUserSettings.CurrentAppSettings["UpdateAccountInfoInterval"] = value / 0x3e8L;
                }
            }
        }

        /// <summary>
        /// Settings payload. Its dictionary values are boxed objects, so readers must check or
        /// convert their types.
        /// </summary>
        public class GeneralSettings
        {
            public string HostHelpdesk;
            public string HostMain;
            public long ModifyDate;
            /// <summary>
            /// The initializer runs before the constructor body. There, each FavoritesSum setter
            /// sees a null field change to a value and clears this flag, so a freshly constructed
            /// instance has IsSaved false.
            /// </summary>
            public bool IsSaved = true;
            private Dictionary<string, object> currentAppSettings;
            public const double DefaultFavoritesSum1 = 100.0;
            public const double DefaultFavoritesSum2 = 500.0;
            public const double DefaultFavoritesSum3 = 1000.0;
            public double? favoritesSum1;
            public double? favoritesSum2;
            public double? favoritesSum3;

            /// <summary>
            /// Assigns the favorites sums through their setters rather than the fields, so change
            /// tracking runs. Adding a duplicate key here would throw ArgumentException.
            /// </summary>
            public GeneralSettings()
            {
                this.FavoritesSum1 = 100.0;
                this.FavoritesSum2 = 500.0;
                this.FavoritesSum3 = 1000.0;
                this.CurrentAppSettings = new Dictionary<string, object>();
                this.CurrentAppSettings.Add("NotificationSound", true);
                this.CurrentAppSettings.Add("PushNotificationsInFriendPush", false);
                this.CurrentAppSettings.Add("PushEventStartNotification", true);
                this.CurrentAppSettings.Add("ShowPushSender", true);
                this.CurrentAppSettings.Add("NotificationsInterval", 600);
                this.CurrentAppSettings.Add("InitialLiveTimeout", 300);
                this.CurrentAppSettings.Add("InitialCatalogTimeout", 0);
                this.CurrentAppSettings.Add("ShowLiveEventsCount", 20);
                this.CurrentAppSettings.Add("AddScoreAutomatically", false);
                this.CurrentAppSettings.Add("AutoSaveLastDraftTicketEnabled", false);
                this.CurrentAppSettings.Add("UserAttributesCacheLifetimeSeconds", 60);
                this.CurrentAppSettings.Add("AutoSaveLastDraftTicketTime", 2);
                this.CurrentAppSettings.Add("ActiveMarketFiltersTimer", false);
                this.CurrentAppSettings.Add("LiveParserEnabled", false);
                this.CurrentAppSettings.Add("LiveUpdateParserEnabled", 600);
                this.CurrentAppSettings.Add("RegularAccountBalanceRefreshInterval", 300);
                this.CurrentAppSettings.Add("UpdateSettingsInterval", 300);
                this.CurrentAppSettings.Add("JournalPageSize", 10);
                this.CurrentAppSettings.Add("ChatPingRate", 600);
                this.CurrentAppSettings.Add("EnableSendLogFolder", true);
                this.CurrentAppSettings.Add("ShowRandomLive", true);
                this.CurrentAppSettings.Add("ShowMarketFullHelpMessage", false);
                this.CurrentAppSettings.Add("SaveLastTiketEnabled", true);
                this.CurrentAppSettings.Add("UpdateAccountInfoInterval", 300);
            }

            /// <summary>
            /// Serializes only the three favorites sums, read through their getters, so segment
            /// scaling appears in the output (10000 instead of 100 when segment 2 is active).
            /// </summary>
            public override string ToString()
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("FavoritesSum1", this.FavoritesSum1);
                dictionary.Add("FavoritesSum2", this.FavoritesSum2);
                dictionary.Add("FavoritesSum3", this.FavoritesSum3);
                return fastJSON.JSON.ToJSON(dictionary);
            }

            public Dictionary<string, object> CurrentAppSettings
            {
                get
                {
                    return this.currentAppSettings;
                }
                set
                {
                    this.currentAppSettings = value;
                }
            }

            public double? FavoritesSum1
            {
                get
                {
                    // Lifted comparison: a null field never equals the default. Any stored value
                    // of exactly 100, whether default or user-set, is reported as 10000 while the
                    // active segment's Id is 2, and the field itself stays 100.
                    if ((this.favoritesSum1 == DefaultFavoritesSum1) && (SegmentsManager.ActiveSegment.Id == 2L))
                    {
                        return this.favoritesSum1 * 100.0;
                    }
                    return this.favoritesSum1;
                }
                set
                {
                    double? favoritesSum1 = this.favoritesSum1;
                    double? nullable2 = value;
                    // Counts as a change when either the values or their presence differ. Null
                    // versus 0 both give 0 from GetValueOrDefault, but HasValue differs, so that
                    // still marks the settings unsaved.
                    if ((favoritesSum1.GetValueOrDefault() != nullable2.GetValueOrDefault()) || (favoritesSum1.HasValue != nullable2.HasValue))
                    {
                        this.favoritesSum1 = value;
                        this.IsSaved = false;
                    }
                }
            }

            public double? FavoritesSum2
            {
                get
                {
                    // Same segment scaling as FavoritesSum1: a stored 500 reads as 50000 when the
                    // active segment's Id is 2.
                    if ((this.favoritesSum2 == DefaultFavoritesSum2) && (SegmentsManager.ActiveSegment.Id == 2L))
                    {
                        return this.favoritesSum2 * 100.0;
                    }
                    return this.favoritesSum2;
                }
                set
                {
                    double? favoritesSum = this.favoritesSum2;
                    double? nullable2 = value;
                    // Same change test as FavoritesSum1; an equal value leaves IsSaved untouched.
                    if ((favoritesSum.GetValueOrDefault() != nullable2.GetValueOrDefault()) || (favoritesSum.HasValue != nullable2.HasValue))
                    {
                        this.favoritesSum2 = value;
                        this.IsSaved = false;
                    }
                }
            }

            public double? FavoritesSum3
            {
                get
                {
                    // A stored 1000 reads as 100000 in segment 2; any other value is returned
                    // unchanged.
                    if ((this.favoritesSum3 == DefaultFavoritesSum3) && (SegmentsManager.ActiveSegment.Id == 2L))
                    {
                        return this.favoritesSum3 * 100.0;
                    }
                    return this.favoritesSum3;
                }
                set
                {
                    double? favoritesSum = this.favoritesSum3;
                    double? nullable2 = value;
                    if ((favoritesSum.GetValueOrDefault() != nullable2.GetValueOrDefault()) || (favoritesSum.HasValue != nullable2.HasValue))
                    {
                        this.favoritesSum3 = value;
                        this.IsSaved = false;
                    }
                }
            }
        }

        /// <summary>
        /// Receives the GeneralSettings instance being announced, which in the shown raises is
        /// always CurrentUserSettings.
        /// </summary>
        public delegate void UserSettingsChangedEventHandler(SettingsManager.GeneralSettings UserSettings);

        /// <summary>
        /// Completion arguments for a settings update call, carrying an Ok/Error status and a
        /// message alongside the CallError handed to the base class.
        /// </summary>
        public class UpdateUserSettingEventArgs : BaseApiCallCompletedEventArgs
        {
            private UpdateStatus _Status;
            private string _Message;

            public UpdateUserSettingEventArgs(SettingsManager.UpdateUserSettingEventArgs.UpdateStatus Status, string Message, CallError error) : base(error)
            {
                this.Status = Status;
                this.Message = Message;
            }

            public SettingsManager.UpdateUserSettingEventArgs.UpdateStatus Status
            {
                get
                {
                    return this._Status;
                }
                set
                {
                    this._Status = value;
                }
            }

            public string Message
            {
                get
                {
                    return this._Message;
                }
                set
                {
                    this._Message = value;
                }
            }

            public enum UpdateStatus
            {
                Ok,
                Error
            }
        }
    }
}
