// The example host: does the host's part for the module, with the host stand-ins of stubs/, and
// shows the widget with one instrument, one account and one quote.
using System;
using System.Linq;
using System.Windows;
using I4EventPlatform;
using Prism.Ioc;
using Prism.Regions;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Domains.Menu;
using Puzzle.Predefine.Domains.Services.Order;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces.Culture;
using Puzzle.Predefine.Interfaces.Menu;
using Puzzle.Predefine.Interfaces.Services;
using Puzzle.Predefine.Interfaces.Services.Order;
using Puzzle.Predefine.Interfaces.Services.Quote;
using TCoreAPI;

namespace FlashOrderBox.Example
{
    public static class Program
    {
        private const string Symbol = "TC.F.CME.ES.202609";
        private const string BrokerId = "B01";
        private const string AccountId = "A0001";

        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            // Texts the widget reads with no fallback: the cancel buttons (buy, all, sell).
            app.Resources["FastOrderBox.k001"] = "Cancel Buy";
            app.Resources["FastOrderBox.k002"] = "Cancel All";
            app.Resources["FastOrderBox.k004"] = "Cancel Sell";

            // The host's services and the module.
            OrderService orderService = new OrderService();
            QuoteService quoteService = new QuoteService();
            AccountService accountService = new AccountService();
            RegionManager regionManager = new RegionManager();
            MenuManagerFactory menuManagerFactory = new MenuManagerFactory("MainMenu");
            Container container = new Container();
            container.RegisterInstance<ICommonLogsFactory>(new TraceCommonLogsFactory());
            container.RegisterInstance<ILanguageSupport>(new LanguageSupport());
            container.RegisterInstance<IOrderServiceFactory>(new OrderServiceFactory(orderService));
            container.RegisterInstance<IQuoteServiceFactory>(new QuoteServiceFactory(quoteService));
            container.RegisterInstance<IAccountService>(accountService);
            container.RegisterInstance<IGobalSetting>(new GobalSetting("N2"));
            container.RegisterInstance<IRegionManager>(regionManager);
            container.RegisterInstance<IMenuManagerFactory>(menuManagerFactory);
            container.RegisterInstance<IEventPlatformFactory>(new EventPlatformFactory());
            FlashOrderBoxModule module = new FlashOrderBoxModule();
            module.RegisterTypes(container);
            module.OnInitialized(container);

            // One instrument: tick 0.25, so prices show two digits.
            Util.RegisterInstrument(Symbol, new Util.InstrumentInfo { TickSize = "0.25" });
            SymbolInfoBase symbolInfo = new SymbolInfoBase { Symbol = Symbol, Name = "ES 09/2026" };
            SymbolInfoService symbolInfoService = new SymbolInfoService();
            symbolInfoService.Register(symbolInfo);

            // One account with a position and a margin, and what it may trade.
            TradingAccount account = new TradingAccount { BrokerId = BrokerId, AccountId = AccountId, BrokerName = "Example Broker", DisplayName = "Example " + AccountId, OrderExchange = "CME" };
            orderService.RegisterTradingAccount(account);
            orderService.RegisterPosition(new Position
            {
                Symbol = Symbol, BrokerID = BrokerId, AccountID = AccountId,
                SumLongQty = 3, SumShortQty = 1, Quantity = 2, TodayBuyQty = 1, TodaySellQty = 0,
                LongAvgPrice = Price(4995.50m), LongAvgPriceString = "4995.50",
                ShortAvgPrice = Price(5002.00m), ShortAvgPriceString = "5002.00",
                AveragePriceString = "4992.25",
                LongFloatProfitByTrade = Price(14.25m), ShortFloatProfitByTrade = Price(1.75m), FloatProfitByTrade = Price(16.00m),
                LongFloatProfitByDate = Price(14.25m), ShortFloatProfitByDate = Price(1.75m), FloatProfitByDate = Price(16.00m),
                TodayProfit = Price(4.75m)
            });
            orderService.RegisterBalanceMargin(new BalanceMargin { BrokerID = BrokerId, AccountID = AccountId, CurrencyToClient = "BaseCurrency", ExcessEquity = "150000", TryExcessEquity = "148500" });
            accountService.RegisterTimeInForce(BrokerId, AccountId, Symbol, 0, "LIMIT:ROD,IOC,FOK;MARKET:IOC,FOK;STOP:ROD;STPLMT:ROD");
            accountService.RegisterTimeInForce(BrokerId, AccountId, Symbol, 1, "TSTOP:ROD;TSTPLMT:ROD");

            // What the host hands every widget it creates, then the view of the module's region.
            IEventPlatform hostEventPlatform = new EventPlatform();
            SimpleSymbolWidget.HostEventPlatform = hostEventPlatform;
            SimpleSymbolWidget.HostSymbolInfoService = symbolInfoService;
            Type viewType = regionManager.GetViewType("FlashOrderBoxView");
            SimpleSymbolWidget view = (SimpleSymbolWidget)container.Resolve(viewType);

            // The window as the module's menu entry describes it.
            MenuManager menu = (MenuManager)menuManagerFactory.FetchMenuManager(menuManagerFactory.GetMainMenuName());
            MenuContext context = menu.MenuItems.First(m => m.RegionType == viewType);
            Window window = new Window
            {
                Title = context.WindowTitle,
                Width = context.Width,
                Height = context.Height,
                MinWidth = context.MinWidth,
                MinHeight = context.MinHeight,
                Topmost = context.Topmost,
                Content = view
            };

            // Once loaded, the widget gets the account and the symbol on its channel, and a quote.
            view.Loaded += (sender, e) =>
            {
                hostEventPlatform.Publish(new EventPlatformArgs(window, view.channel) { EventPlatformChannel = EventPlatformChannelEnum.TradingAccountSelected, Args = account });
                hostEventPlatform.Publish(new AddNewTabEventPlatformArgs(window, view.channel) { AddType = 0, IsAddNewTab = false, Args = symbolInfo });
                quoteService.PublishQuote(CreateQuote());
            };
            app.Run(window);
        }

        /// <summary>Display price to the host's fixed-point price (×10^10).</summary>
        private static long Price(decimal price)
        {
            return (long)(price * 10000000000m);
        }

        /// <summary>
        /// A quote with ten levels each side: bids from 5000.00 down, asks from 5000.25 up. It has
        /// no MidPrice (0), so the widget takes the last price as the mid.
        /// </summary>
        private static QuoteData CreateQuote()
        {
            QuoteData quote = new QuoteData
            {
                Symbol = Symbol,
                SymbolType = SymbolType.Future,
                TradingPrice = Price(5000.25m), TradingPriceString = "5000.25",
                ChangeString = "12.50", ChangePercentString = "0.25%",
                TradeVolume = 152340, TradeVolumeString = "152340", TradeQuantity = 4, FlagOfBuySell = 2,
                BestBid = Price(5000.00m), BestAsk = Price(5000.25m),
                BidString = "5000.00", AskString = "5000.25",
                OpeningPrice = Price(4990.00m), OpeningPriceString = "4990.00",
                HighPrice = Price(5006.75m), HighPriceString = "5006.75",
                LowPrice = Price(4985.50m), LowPriceString = "4985.50",
                YClosedPrice = Price(4987.75m), YClosedPriceString = "4987.75",
                ReferencePrice = Price(4987.75m),
                UpperLimitPrice = Price(5362.00m), LowerLimitPrice = Price(4613.50m)
            };
            // Level 0 is Bid/BidVolume, levels 1 to 9 are Bid1/BidVolume1 to Bid9/BidVolume9; the same for Ask.
            for (int level = 0; level < 10; level++)
            {
                string suffix = level == 0 ? "" : level.ToString();
                typeof(QuoteData).GetProperty("Bid" + suffix).SetValue(quote, Price(5000.00m - level * 0.25m));
                typeof(QuoteData).GetProperty("BidVolume" + suffix).SetValue(quote, 20 + level * 7);
                typeof(QuoteData).GetProperty("Ask" + suffix).SetValue(quote, Price(5000.25m + level * 0.25m));
                typeof(QuoteData).GetProperty("AskVolume" + suffix).SetValue(quote, 18 + level * 6);
            }
            return quote;
        }
    }
}
