using System.Collections.Generic;

namespace Core.BL
{
    /// <summary>
    /// The colour (ARGB) that screens give a sport's background, by sport id. A sport that is not
    /// here keeps the screen's own background; nothing is filled in yet.
    /// </summary>
    public static class SportTypeColors
    {
        public static readonly Dictionary<long, int> Color = new Dictionary<long, int>();
    }
}
