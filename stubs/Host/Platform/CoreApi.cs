// Stand-in for the host's trading helpers: instrument table, fixed-point price conversion
// (prices are long values scaled by 10^10, long.MinValue = no price), per-account order
// settings, INI files and window placement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace TCoreAPI
{
    public static class Util
    {
        private const decimal Scale = 10000000000m;

        private static readonly Dictionary<string, InstrumentInfo> instruments = new Dictionary<string, InstrumentInfo>();
        private static readonly Dictionary<string, string> slicedSettings = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> icebergSettings = new Dictionary<string, string>();

        /// <summary>
        /// What the host knows of one instrument.
        /// </summary>
        public class InstrumentInfo
        {
            /// <summary>Price step as text, e.g. "0.05".</summary>
            public string TickSize { get; set; } = "";

            /// <summary>The contract a HOT alias stands for.</summary>
            public string HotMonth { get; set; } = "";

            /// <summary>The contract a HOT2 alias stands for.</summary>
            public string HotMonth2 { get; set; } = "";
        }

        #region Instruments
        public static void RegisterInstrument(string symbol, InstrumentInfo info)
        {
            lock (instruments)
            {
                instruments[symbol] = info;
            }
        }

        /// <summary>
        /// The registered instrument; an empty one (no tick size) when the symbol is unknown.
        /// </summary>
        public static InstrumentInfo GetInstrumentInfo(string symbol)
        {
            lock (instruments)
            {
                InstrumentInfo info;
                if (symbol != null && instruments.TryGetValue(symbol, out info))
                {
                    return info;
                }
            }
            return new InstrumentInfo();
        }

        /// <summary>
        /// One field of the instrument as text: "2" is the tick size. Unknown fields give "".
        /// </summary>
        public static string GetSingleInstrumentInfo(string field, string symbol)
        {
            switch (field)
            {
                case "2":
                    return GetInstrumentInfo(symbol).TickSize;
                default:
                    return "";
            }
        }

        private static decimal GetTickSize(string symbol)
        {
            decimal tick;
            decimal.TryParse(GetInstrumentInfo(symbol).TickSize, out tick);
            return tick;
        }

        // Decimal places of the tick size: "0.05" gives 2, "1" gives 0; -1 when unknown.
        private static int GetDecimals(string symbol)
        {
            decimal tick;
            if (!decimal.TryParse(GetInstrumentInfo(symbol).TickSize, out tick))
            {
                return -1;
            }
            string text = tick.ToString();
            int dot = text.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            return dot < 0 ? 0 : text.Length - dot - 1;
        }
        #endregion

        #region Prices
        /// <summary>
        /// Display price text to the fixed-point price; long.MinValue when the text is no number.
        /// </summary>
        public static long ConvertToTrade(string symbol, string price)
        {
            decimal value;
            if (!decimal.TryParse(price, out value))
            {
                return long.MinValue;
            }
            return (long)(value * Scale);
        }

        public static string ConvertToDisplay(string symbol, long price)
        {
            return ConvertToDisplay2(symbol, price, true, 0);
        }

        /// <summary>
        /// Fixed-point price to display text; "" for long.MinValue. digits above 0 sets the decimal
        /// places, otherwise the tick size gives them. fixedDecimals keeps trailing zeros.
        /// </summary>
        public static string ConvertToDisplay2(string symbol, long price, bool fixedDecimals, int digits = 0)
        {
            if (price == long.MinValue)
            {
                return "";
            }
            decimal value = price / Scale;
            int decimals = digits > 0 ? digits : GetDecimals(symbol);
            if (decimals < 0)
            {
                return value.ToString("0.##########");
            }
            value = Math.Round(value, decimals, MidpointRounding.AwayFromZero);
            if (fixedDecimals)
            {
                return value.ToString("F" + decimals);
            }
            return value.ToString(decimals > 0 ? "0." + new string('#', decimals) : "0");
        }

        /// <summary>
        /// The price ticks steps away (negative = down).
        /// </summary>
        public static decimal GetPriceByTick(string symbol, decimal price, int ticks)
        {
            return price + ticks * GetTickSize(symbol);
        }

        /// <summary>
        /// The tick below and the tick above the price: [0] down, [1] up.
        /// </summary>
        public static List<decimal> GetPriceTickSize2(string symbol, decimal price)
        {
            decimal tick = GetTickSize(symbol);
            return new List<decimal> { tick, tick };
        }
        #endregion

        #region Order settings per account
        /// <summary>
        /// Stores the sliced-order setting ("TYPE:n,QTY:n") of an account for a symbol.
        /// </summary>
        public static void SetSlicedSetting(string brokerId, string account, string symbol, string setting)
        {
            lock (slicedSettings)
            {
                slicedSettings[brokerId + "," + account + "," + symbol] = setting;
            }
        }

        /// <summary>
        /// The sliced-order setting of the account for the symbol; "" when none is stored.
        /// </summary>
        public static string GetSlicedSetting(string brokerId, string account, string symbol)
        {
            lock (slicedSettings)
            {
                string setting;
                return slicedSettings.TryGetValue(brokerId + "," + account + "," + symbol, out setting) ? setting : "";
            }
        }

        /// <summary>
        /// Stores the iceberg setting ("TYPE:n,QTY:n,RATIO:n") of an account for a symbol.
        /// </summary>
        public static void SetIcebergSetting(string brokerId, string account, string symbol, string setting)
        {
            lock (icebergSettings)
            {
                icebergSettings[brokerId + "," + account + "," + symbol] = setting;
            }
        }

        /// <summary>
        /// The iceberg setting of the account for the symbol; "" when none is stored.
        /// </summary>
        public static string GetIcebergSetting(string brokerId, string account, string symbol)
        {
            lock (icebergSettings)
            {
                string setting;
                return icebergSettings.TryGetValue(brokerId + "," + account + "," + symbol, out setting) ? setting : "";
            }
        }
        #endregion

        #region INI files
        /// <summary>
        /// The value of key in [section] of the INI file, or def when absent; at most size - 1
        /// characters are returned.
        /// </summary>
        public static string ReadString(string section, string key, string def, string file, string encoding, int size = 1024)
        {
            string value = def;
            if (File.Exists(file))
            {
                string current = null;
                foreach (string line in File.ReadAllLines(file, Encoding.GetEncoding(encoding)))
                {
                    string text = line.Trim();
                    if (text.StartsWith("[") && text.EndsWith("]"))
                    {
                        current = text.Substring(1, text.Length - 2).Trim();
                    }
                    else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        int equal = text.IndexOf('=');
                        if (equal > 0 && string.Equals(text.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        {
                            value = text.Substring(equal + 1).Trim();
                            break;
                        }
                    }
                }
            }
            if (value != null && value.Length > size - 1)
            {
                value = value.Substring(0, Math.Max(size - 1, 0));
            }
            return value;
        }

        /// <summary>
        /// Writes key = value into [section] of the INI file, adding the section or key if needed.
        /// </summary>
        public static void WriteString(string section, string key, string value, string file, string encoding)
        {
            Encoding enc = Encoding.GetEncoding(encoding);
            List<string> lines = File.Exists(file) ? File.ReadAllLines(file, enc).ToList() : new List<string>();
            string current = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    current = text.Substring(1, text.Length - 2).Trim();
                    if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    int equal = text.IndexOf('=');
                    if (equal > 0 && string.Equals(text.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(file, lines, enc);
                        return;
                    }
                    if (text.Length > 0)
                    {
                        sectionEnd = i + 1;
                    }
                }
            }
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            File.WriteAllLines(file, lines, enc);
        }
        #endregion

        /// <summary>
        /// Centres the window on the work area of the screen.
        /// </summary>
        public static void ShowWindowInCurrentScreen(Window window)
        {
            Rect area = SystemParameters.WorkArea;
            window.Left = area.Left + (area.Width - window.Width) / 2;
            window.Top = area.Top + (area.Height - window.Height) / 2;
        }
    }
}
