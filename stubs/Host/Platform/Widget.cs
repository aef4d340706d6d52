// Stand-in for the host's widget base class and the MDI window the host places widgets in.
using System;
using System.Windows.Controls;
using I4EventPlatform;

namespace Puzzle.Predefine.Domains
{
    /// <summary>
    /// Base of every symbol widget: holds what the host hands each widget (event platform,
    /// channel, MDI window, symbol directory) and the symbol the widget shows.
    /// </summary>
    public class SimpleSymbolWidget : UserControl
    {
        // The host sets these before it creates a widget; each new widget takes them in its
        // constructor.
        public static IEventPlatform HostEventPlatform { get; set; }
        public static IMdiWindow HostMdiWindow { get; set; }
        public static SymbolInfoService HostSymbolInfoService { get; set; }

        /// <summary>
        /// This widget's address on the host event platform: messages whose Guid equals it are
        /// meant for this widget.
        /// </summary>
        public Guid channel { get; private set; }

        public string Symbol { get; private set; } = "";

        protected IEventPlatform eventPlatform;
        protected IMdiWindow mdiWindow;
        protected SymbolInfoBase symbolInfo;

        public SimpleSymbolWidget()
        {
            channel = Guid.NewGuid();
            eventPlatform = HostEventPlatform;
            mdiWindow = HostMdiWindow;
            SymbolInfoService = HostSymbolInfoService;
            if (eventPlatform != null)
            {
                eventPlatform.Subscribe(OnEventPlatformMessage);
            }
        }

        protected SymbolInfoService SymbolInfoService { get; private set; }

        protected string NoSymbolString { get; } = "No Symbol";

        /// <summary>
        /// Takes the given instrument as the widget's symbol.
        /// </summary>
        protected virtual void ApplySymbol(SymbolInfoBase symbolInfoBase)
        {
            symbolInfo = symbolInfoBase;
            Symbol = symbolInfoBase.Symbol;
        }

        /// <summary>
        /// Receives every message published on the host event platform.
        /// </summary>
        protected virtual void OnEventPlatformMessage(object obj)
        {
        }

        public virtual void Dispose()
        {
            if (eventPlatform != null)
            {
                eventPlatform.Unsubscribe(OnEventPlatformMessage);
            }
        }
    }

    /// <summary>
    /// The host's MDI window that holds a widget: tabs and child windows per instrument.
    /// </summary>
    public interface IMdiWindow
    {
        void AddTab(SymbolInfoBase symbolInfo, string title, bool activate);

        void AddMdiChild(SymbolInfoBase symbolInfo, string title);

        void HideSearchMask();

        void SendMessage(EventPlatformArgs args);
    }
}
