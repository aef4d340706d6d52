// Stand-in for the host's widget base class and the MDI window the host places widgets in.
using System;
using System.Windows;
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

    /// <summary>
    /// The MDI window: one tab per widget. It creates each widget through the function the host
    /// hands it, so the widget has this window as its mdiWindow, and disposes its widgets when it
    /// closes.
    /// </summary>
    public class MdiWindow : Window, IMdiWindow
    {
        private readonly Func<SimpleSymbolWidget> createWidget;
        private readonly TabControl tabControl = new TabControl();

        public MdiWindow(Func<SimpleSymbolWidget> createWidget)
        {
            this.createWidget = createWidget;
            Content = tabControl;
            Closed += (sender, e) =>
            {
                foreach (TabItem tab in tabControl.Items)
                {
                    ((SimpleSymbolWidget)tab.Content).Dispose();
                }
            };
        }

        /// <summary>
        /// Runs action once, the first time the widget has loaded (a tab loads its widget again
        /// each time it is selected).
        /// </summary>
        public static void OnceLoaded(SimpleSymbolWidget widget, Action action)
        {
            RoutedEventHandler handler = null;
            handler = (sender, e) =>
            {
                widget.Loaded -= handler;
                action();
            };
            widget.Loaded += handler;
        }

        /// <summary>
        /// Creates a widget in a new tab, selected when activate is set; once loaded, the widget
        /// gets the symbol on its channel.
        /// </summary>
        public SimpleSymbolWidget AddTab(SymbolInfoBase symbolInfo, string title, bool activate)
        {
            SimpleSymbolWidget.HostMdiWindow = this;
            SimpleSymbolWidget widget = createWidget();
            tabControl.Items.Add(new TabItem { Header = title, Content = widget });
            if (activate)
                tabControl.SelectedIndex = tabControl.Items.Count - 1;
            OnceLoaded(widget, () => SimpleSymbolWidget.HostEventPlatform.Publish(
                new AddNewTabEventPlatformArgs(this, widget.channel) { AddType = 0, IsAddNewTab = false, Args = symbolInfo }));
            return widget;
        }

        void IMdiWindow.AddTab(SymbolInfoBase symbolInfo, string title, bool activate)
        {
            AddTab(symbolInfo, title, activate);
        }

        /// <summary>
        /// Opens a new MDI window, like this one, with one tab for the symbol.
        /// </summary>
        public void AddMdiChild(SymbolInfoBase symbolInfo, string title)
        {
            MdiWindow child = new MdiWindow(createWidget) { Title = title, Width = Width, Height = Height, Topmost = Topmost };
            child.AddTab(symbolInfo, title, true);
            child.Show();
        }

        // The host's symbol search sits in its MDI window; the stand-in has none, so there is no
        // search mask to hide and no search to pass a message on to.
        public void HideSearchMask()
        {
        }

        public void SendMessage(EventPlatformArgs args)
        {
        }
    }
}
