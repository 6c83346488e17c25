using System.Globalization;

namespace Core
{
    /// <summary>
    /// Settings of the client as a whole.
    /// </summary>
    public static class ClientSettings
    {
        /// <summary>The culture the client formats and parses with.</summary>
        public static CultureInfo CurrentCultureInfo = CultureInfo.InvariantCulture;
    }
}
