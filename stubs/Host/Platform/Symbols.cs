// Stand-in for the host's instrument directory: symbol descriptions and the service that looks
// them up.
using System;
using System.Collections.Generic;

namespace Puzzle.Predefine.Domains
{
    public class SymbolInfoBase
    {
        public string Symbol { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A virtual settlement instrument; trading goes to the instrument it stands for.
    /// </summary>
    public class VirtualSettlementSymbolInfo : SymbolInfoBase
    {
        public SymbolInfoBase SymbolInfo { get; set; }
    }

    /// <summary>
    /// The host's symbol directory: the host registers instruments, widgets look them up.
    /// </summary>
    public class SymbolInfoService
    {
        private readonly Dictionary<string, SymbolInfoBase> symbols = new Dictionary<string, SymbolInfoBase>();

        /// <summary>
        /// Raised after the directory changed.
        /// </summary>
        public event Action SymbolInfoUpdate;

        public void Register(SymbolInfoBase symbolInfo)
        {
            lock (symbols)
            {
                symbols[symbolInfo.Symbol] = symbolInfo;
            }
            SymbolInfoUpdate?.Invoke();
        }

        /// <summary>
        /// The registered instrument, or null when the symbol is unknown.
        /// </summary>
        public SymbolInfoBase GetSymbolInfo(string symbol)
        {
            lock (symbols)
            {
                SymbolInfoBase symbolInfo;
                symbols.TryGetValue(symbol, out symbolInfo);
                return symbolInfo;
            }
        }
    }
}
