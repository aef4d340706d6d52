// The example host: does the host's part for the module, with the host stand-ins of stubs/, and
// shows the widget in an MDI window with a future and an option, an account or a group account,
// their quotes and the option's Greeks.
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
using TradePreferenceSetting;

namespace FlashOrderBox.Example
{
    public static class Program
    {
        private const string Symbol = "TC.F.CME.ES.202609";
        private const string OptionSymbol = "TC.O.CME.ES.202609.C.5000";
        private const string BrokerId = "B01";
        private const string AccountId = "A0001";
        private const string SecondAccountId = "A0002";
        private const string GroupId = "G0001";

        /// <param name="args">The group account's id (G0001) selects it instead of A0001.</param>
        [STAThread]
        public static void Main(string[] args)
        {
            Application app = new Application();
            // Texts the widget reads with no fallback: the cancel buttons (buy, all, sell).
            app.Resources["FastOrderBox.k001"] = "Cancel Buy";
            app.Resources["FastOrderBox.k002"] = "Cancel All";
            app.Resources["FastOrderBox.k004"] = "Cancel Sell";
            // Texts it reads with an empty fallback: the time-in-force and stop selectors, and the
            // OCO send dialogs.
            foreach (string tag in new[] { "ROD", "IOC", "FOK", "GTC", "GTD", "OPG", "TFXQ", "AutoSlicedROD", "IcebergROD", "STP", "STL" })
            {
                app.Resources["FlashOrderBox." + tag] = tag;
            }
            app.Resources["FlashOrderBox.DialogWindow.k001"] = "More than one leg of a side would trade at once.\\nSend the OCO order?";
            app.Resources["FlashOrderBox.DialogWindow.k002"] = "An OCO order needs at least two legs.";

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

            // A future (tick 0.25) and a call option on it (tick 0.05): prices show two digits.
            // The host writes tick sizes in the current culture, as the widget reads them.
            Util.RegisterInstrument(Symbol, new Util.InstrumentInfo { TickSize = 0.25m.ToString() });
            Util.RegisterInstrument(OptionSymbol, new Util.InstrumentInfo { TickSize = 0.05m.ToString() });
            SymbolInfoBase symbolInfo = new SymbolInfoBase { Symbol = Symbol, Name = "ES 09/2026" };
            SymbolInfoBase optionInfo = new SymbolInfoBase { Symbol = OptionSymbol, Name = "ES 09/2026 C5000" };
            SymbolInfoService symbolInfoService = new SymbolInfoService();
            symbolInfoService.Register(symbolInfo);
            symbolInfoService.Register(optionInfo);

            // One account with a position in each instrument and a margin.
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
            orderService.RegisterPosition(new Position
            {
                Symbol = OptionSymbol, BrokerID = BrokerId, AccountID = AccountId,
                SumLongQty = 2, SumShortQty = 0, Quantity = 2, TodayBuyQty = 2, TodaySellQty = 0,
                LongAvgPrice = Price(124.50m), LongAvgPriceString = "124.50", AveragePriceString = "124.50",
                LongFloatProfitByTrade = Price(1.10m), FloatProfitByTrade = Price(1.10m),
                LongFloatProfitByDate = Price(1.10m), FloatProfitByDate = Price(1.10m), TodayProfit = Price(1.10m),
                DDeltaString = "1.04", DGammaString = "0.0082", DThetaString = "-3.70", DVegaString = "18.24"
            });
            orderService.RegisterBalanceMargin(new BalanceMargin { BrokerID = BrokerId, AccountID = AccountId, CurrencyToClient = "BaseCurrency", ExcessEquity = "150000", TryExcessEquity = "148500" });

            // A group account over A0001 and a second futures account; an order of n sends n x
            // each sub-account's multiplier to it.
            TradingAccount group = new TradingAccount
            {
                BrokerId = BrokerId, AccountId = GroupId, BrokerName = "Example Broker", DisplayName = "Example group " + GroupId, OrderExchange = "CME",
                AccountGroupType = AccountGroupType.Group, GrpAcctOrdType = GrpAcctOrdTypeType.SingleMultiplier
            };
            group.SubAccounts.Add(new SubAccount { BrokerId = BrokerId, AccountId = AccountId, AccountType = "FO", QtyOrMultiplier = 1 });
            group.SubAccounts.Add(new SubAccount { BrokerId = BrokerId, AccountId = SecondAccountId, AccountType = "F", QtyOrMultiplier = 2 });
            orderService.RegisterTradingAccount(group);
            orderService.RegisterPosition(new Position
            {
                Symbol = Symbol, BrokerID = BrokerId, AccountID = SecondAccountId,
                SumLongQty = 0, SumShortQty = 2, Quantity = -2, TodayBuyQty = 0, TodaySellQty = 2,
                ShortAvgPrice = Price(5003.50m), ShortAvgPriceString = "5003.50", AveragePriceString = "5003.50",
                ShortFloatProfitByTrade = Price(6.50m), FloatProfitByTrade = Price(6.50m),
                ShortFloatProfitByDate = Price(6.50m), FloatProfitByDate = Price(6.50m), TodayProfit = Price(6.50m)
            });
            orderService.RegisterBalanceMargin(new BalanceMargin { BrokerID = BrokerId, AccountID = SecondAccountId, CurrencyToClient = "BaseCurrency", ExcessEquity = "80000", TryExcessEquity = "79200" });
            // The host also keeps the group's own position: the sum of its sub-accounts' (the net
            // is flat, so it has no average price).
            orderService.RegisterPosition(new Position
            {
                Symbol = Symbol, BrokerID = BrokerId, AccountID = GroupId,
                SumLongQty = 3, SumShortQty = 3, Quantity = 0, TodayBuyQty = 1, TodaySellQty = 2,
                LongAvgPrice = Price(4995.50m), LongAvgPriceString = "4995.50",
                ShortAvgPrice = Price(5003.00m), ShortAvgPriceString = "5003.00",
                LongFloatProfitByTrade = Price(14.25m), ShortFloatProfitByTrade = Price(8.25m), FloatProfitByTrade = Price(22.50m),
                LongFloatProfitByDate = Price(14.25m), ShortFloatProfitByDate = Price(8.25m), FloatProfitByDate = Price(22.50m),
                TodayProfit = Price(11.25m)
            });
            TradingAccount selected = args.Length > 0 && args[0] == GroupId ? group : account;

            // What the accounts may trade, and what the host stores for the widget: the future's
            // trade preference and A0001's sliced and iceberg settings for it.
            foreach (string accountId in new[] { AccountId, GroupId })
            {
                foreach (string symbol in new[] { Symbol, OptionSymbol })
                {
                    accountService.RegisterTimeInForce(BrokerId, accountId, symbol, 0, "LIMIT:ROD,IOC,FOK;MARKET:IOC,FOK;STOP:ROD;STPLMT:ROD");
                    accountService.RegisterTimeInForce(BrokerId, accountId, symbol, 1, "TSTOP:ROD;TSTPLMT:ROD");
                }
            }
            TradePreference.SetTradePreference(Symbol, new TradePreference { OrderQty = 2, IncrementQty = 1 });
            Util.SetSlicedSetting(BrokerId, AccountId, Symbol, "TYPE:0,QTY:5");
            Util.SetIcebergSetting(BrokerId, AccountId, Symbol, "TYPE:1,QTY:20,RATIO:10");

            // The quotes and the option's Greeks: a widget gets the last ones when it subscribes.
            quoteService.PublishQuote(CreateQuote(Symbol, SymbolType.Future, 5000.00m, 0.25m));
            quoteService.PublishQuote(CreateQuote(OptionSymbol, SymbolType.Option, 125.00m, 0.05m));
            quoteService.PublishGreeks(new GreeksData
            {
                Symbol = OptionSymbol, Delta = Price(0.52m), DeltaString = "0.52", GammaString = "0.0041", ThetaString = "-1.85",
                VegaString = "9.12", RhoString = "3.40", ImpVolString = "18.50", ImpVolChangeString = "0.30",
                BIVString = "18.20", SIVString = "18.80", MIVString = "18.50"
            });

            // What the host hands every widget it creates. Each widget is the view of the module's
            // region and, once loaded, gets the selected account on its channel.
            IEventPlatform hostEventPlatform = new EventPlatform();
            SimpleSymbolWidget.HostEventPlatform = hostEventPlatform;
            SimpleSymbolWidget.HostSymbolInfoService = symbolInfoService;
            Type viewType = regionManager.GetViewType("FlashOrderBoxView");
            Func<SimpleSymbolWidget> createWidget = () =>
            {
                SimpleSymbolWidget widget = (SimpleSymbolWidget)container.Resolve(viewType);
                MdiWindow.OnceLoaded(widget, () => hostEventPlatform.Publish(
                    new EventPlatformArgs(widget, widget.channel) { EventPlatformChannel = EventPlatformChannelEnum.TradingAccountSelected, Args = selected }));
                return widget;
            };

            // The MDI window as the module's menu entry describes it, with the future in its first
            // tab. Once loaded, that widget is asked, as the host's symbol search asks it, to open
            // the option in a new tab.
            MenuManager menu = (MenuManager)menuManagerFactory.FetchMenuManager(menuManagerFactory.GetMainMenuName());
            MenuContext context = menu.MenuItems.First(m => m.RegionType == viewType);
            MdiWindow window = new MdiWindow(createWidget)
            {
                Title = context.WindowTitle,
                Width = context.Width,
                Height = context.Height,
                MinWidth = context.MinWidth,
                MinHeight = context.MinHeight,
                Topmost = context.Topmost
            };
            SimpleSymbolWidget view = window.AddTab(symbolInfo, symbolInfo.Name, true);
            MdiWindow.OnceLoaded(view, () => hostEventPlatform.Publish(
                new AddNewTabEventPlatformArgs(window, view.channel) { AddType = 0, IsAddNewTab = true, Args = optionInfo }));
            app.Run(window);
        }

        /// <summary>Display price to the host's fixed-point price (×10^10).</summary>
        private static long Price(decimal price)
        {
            return (long)(price * 10000000000m);
        }

        /// <summary>
        /// A quote with ten levels each side, one tick apart: bids from bid down, asks from one
        /// tick above it up; the last trade at the best ask. It has no MidPrice (0), so the widget
        /// takes the last price as the mid. Texts show two decimals, as both instruments do.
        /// </summary>
        private static QuoteData CreateQuote(string symbol, SymbolType symbolType, decimal bid, decimal tick)
        {
            decimal ask = bid + tick;
            decimal open = bid - 40 * tick, high = ask + 26 * tick, low = bid - 58 * tick, yClose = bid - 49 * tick;
            QuoteData quote = new QuoteData
            {
                Symbol = symbol,
                SymbolType = symbolType,
                TradingPrice = Price(ask), TradingPriceString = ask.ToString("F2"),
                ChangeString = (ask - yClose).ToString("F2"), ChangePercentString = ((ask - yClose) / yClose).ToString("P2"),
                TradeVolume = 152340, TradeVolumeString = "152340", TradeQuantity = 4, FlagOfBuySell = 2,
                BestBid = Price(bid), BestAsk = Price(ask),
                BidString = bid.ToString("F2"), AskString = ask.ToString("F2"),
                OpeningPrice = Price(open), OpeningPriceString = open.ToString("F2"),
                HighPrice = Price(high), HighPriceString = high.ToString("F2"),
                LowPrice = Price(low), LowPriceString = low.ToString("F2"),
                YClosedPrice = Price(yClose), YClosedPriceString = yClose.ToString("F2"),
                ReferencePrice = Price(yClose),
                // Limits 7.5 % off the close, on a tick.
                UpperLimitPrice = Price(Math.Round(yClose * 1.075m / tick) * tick), LowerLimitPrice = Price(Math.Round(yClose * 0.925m / tick) * tick)
            };
            // Level 0 is Bid/BidVolume, levels 1 to 9 are Bid1/BidVolume1 to Bid9/BidVolume9; the same for Ask.
            for (int level = 0; level < 10; level++)
            {
                string suffix = level == 0 ? "" : level.ToString();
                typeof(QuoteData).GetProperty("Bid" + suffix).SetValue(quote, Price(bid - level * tick));
                typeof(QuoteData).GetProperty("BidVolume" + suffix).SetValue(quote, 20 + level * 7);
                typeof(QuoteData).GetProperty("Ask" + suffix).SetValue(quote, Price(ask + level * tick));
                typeof(QuoteData).GetProperty("AskVolume" + suffix).SetValue(quote, 18 + level * 6);
            }
            return quote;
        }
    }
}
