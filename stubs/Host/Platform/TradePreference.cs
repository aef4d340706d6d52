// Stand-in for the host's trade preferences: the default order quantity and quantity step the
// user keeps per symbol.
using System.Collections.Generic;

namespace TradePreferenceSetting
{
    public class TradePreference
    {
        private static readonly Dictionary<string, TradePreference> preferences = new Dictionary<string, TradePreference>();

        public int OrderQty { get; set; }

        public int IncrementQty { get; set; }

        public static void SetTradePreference(string symbol, TradePreference preference)
        {
            lock (preferences)
            {
                preferences[symbol] = preference;
            }
        }

        /// <summary>
        /// The preference stored for the symbol, or null when none is stored.
        /// </summary>
        public static TradePreference GetTradePreference(string symbol)
        {
            lock (preferences)
            {
                TradePreference preference;
                preferences.TryGetValue(symbol, out preference);
                return preference;
            }
        }
    }
}
