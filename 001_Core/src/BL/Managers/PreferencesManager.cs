namespace Core.BL.Managers
{
    /// <summary>
    /// Keys of the user's preferences that the app keeps on the device.
    /// </summary>
    public static class PreferencesManager
    {
        /// <summary>
        /// bool, default false: the screen stays on while the app is shown.
        /// </summary>
        public const string KEEP_SCREEN_ON_KEY = "keep_screen_on";
    }
}
