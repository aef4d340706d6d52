// Stand-in for the host's utility extensions on values it hands to widgets.
using System;

namespace Predefine.Utilities
{
    public static class Extensions
    {
        /// <summary>Time of day as an int, HHmmss (09:05:30 gives 90530).</summary>
        public static int ToIntTime(this DateTime time)
        {
            return time.Hour * 10000 + time.Minute * 100 + time.Second;
        }

        /// <summary>Number text in the current culture as decimal; text that is not a number gives 0.</summary>
        public static decimal ToDecimal(this string text)
        {
            decimal value;
            if (!decimal.TryParse(text, out value))
                return 0;
            return value;
        }
    }
}
