/*
 * Code-behind of a WPF order-book trading widget. The constructor builds the price-ladder rows,
 * binds the setting panels and view models, reads the app-common display switches, subscribes to
 * the order-type-matrix channel and attaches a settings context menu. Display switches flow from
 * stored app-common properties into control visibility at construction, and back from the context
 * menu through Item_Click, which both applies and stores them. The menu is rebuilt on every
 * opening from list_menuItem, whose items hold the real check state. ChangeSize keeps the ladder's
 * row count in step with the grid height, adding or removing rows at the top. Once a center price
 * and symbol exist, it also refreshes prices, quantities, greeks and colours.
 */
using I4EventPlatform;
            using I4Framework;
            using Newtonsoft.Json;
            using Puzzle.Predefine.Domains;
            using Puzzle.Predefine.Domains.Services.Order;
            using Puzzle.Predefine.Enum;
            using Puzzle.Predefine.Interfaces.Services;
            using System;
            using System.Collections.Concurrent;
            using System.Collections.Generic;
            using System.ComponentModel;
            using System.Linq;
            using System.Threading;
            using System.Timers;
            using System.Windows;
            using System.Windows.Controls;
            using System.Windows.Input;
            using System.Windows.Threading;
            using TCoreAPI;
            using Xceed.Wpf.Toolkit;
            using Puzzle.Interfaces.Infrastructure;
            using System.Collections.ObjectModel;
            using FlashOrderBox.DataModels;
            using FlashOrderBox.ViewModels;
namespace FlashOrderBox.Views
{
    /// <summary>
    /// FlashOrderBoxView.xaml 的互動邏輯
    /// </summary>
    public partial class FlashOrderBoxView : SimpleSymbolWidget
    {

        //region 記錄快票存檔期間會用的session名稱
        private string user_setting_section = "FlashOrderBox";

        //for persistent setting
        /// <summary>
        /// 位置
        /// </summary>
        public DataModels.PositionShow positionData = null;
        /// <summary>
        /// 執行報告
        /// </summary>
        public Dictionary<string, Dictionary<string, ExecutionReport>> reportMapbySymbol = new Dictionary<string, Dictionary<string, ExecutionReport>>();
        /// <summary>
        /// 保證金
        /// </summary>
        public Dictionary<string, DataModels.MarginData> dic__marginData = new Dictionary<string, MarginData>();

        #region bidask style order type setting
        /// <summary>
        /// 五義狀態下的價格按鈕類型
        /// bid投單區(市; 高一價; 中心價; 低一價)
        /// ask投單區(市; 高一價; 中心價; 低一價)
        /// </summary>
        private Dictionary<string, List<string>> dict_orderTypeMatrix = new Dictionary<string, List<string>>();
        /// <summary>
        /// 五義狀態下的價格按鈕類型
        /// bid投單區(市; 高一價; 中心價; 低一價)
        /// ask投單區(市; 高一價; 中心價; 低一價)
        /// </summary>
        private Dictionary<string, List<string>> dict_orderTypeMatrix_synthetic = new Dictionary<string, List<string>>();
        /// <summary>
        /// symbol : [oco]
        /// </summary>
        private Dictionary<string, List<OrderData>> dict_oco_order = new Dictionary<string, List<OrderData>>();
        /// <summary>
        /// 多OCO同時存在時，用來記錄各oco的停損停利價
        /// </summary>
        private Dictionary<string, Dictionary<decimal, int>> dict_oco_buy = new Dictionary<string, Dictionary<decimal, int>>();
        /// <summary>
        /// 多OCO同時存在時，用來記錄各oco的停損停利價
        /// </summary>
        private Dictionary<string, Dictionary<decimal, int>> dict_oco_sell = new Dictionary<string, Dictionary<decimal, int>>();
        #endregion
        /// <summary>
        /// 報價各價位的購買量或販賣量按顏色相依程度呈現
        /// </summary>
        public ObservableCollection<QuoteDataViewModel> QuoteDataGridItemsSource = null;
        /// <summary>
        /// isEvenRow 偶數顏色
        /// </summary>
        private SaveQuoteData saveQuoteData = new SaveQuoteData();

        /// <summary>
        /// 應用程式類別(固定)
        /// </summary>
        public readonly FlashOrderBoxViewModel viewModel = new FlashOrderBoxViewModel();
        /// <summary>
        /// 交易帳號資料陣列
        /// </summary>
        public ObservableCollection<AccountData> accountDatas = new ObservableCollection<AccountData>();
        /// <summary>
        /// 交易帳號資訊陣列
        /// </summary>
        public ObservableCollection<AccountDataViewModel> accountDataViewModels = new ObservableCollection<AccountDataViewModel>();
        /// <summary>
        /// 選擇商品的各greek與quote數值
        /// </summary>
        public ObservableCollection<QuoteSummaryDataViewModel> quoteSummaryDataViewModels = new ObservableCollection<QuoteSummaryDataViewModel>();
        /// <summary>
        /// 事件平台服務
        /// </summary>
        private IEventPlatform changeSymbolPlatform = null;

        /// <summary>
        /// 五義報價各價位狀態即時更新服務
        /// </summary>
        private IEventPlatform orderTypeMatrixPlatform = null;

        private bool SyncSymbol = false;

        /// <summary>
        /// 批次預設為1
        /// </summary>
        public int nMergeTick = 1;

        /// <summary>
        /// Taken from FlashOrderBoxModule.GobalSetting in the constructor, after the ladder rows
        /// are built. It stays null for any code that runs before that point.
        /// </summary>
        private IGobalSetting _gobalSetting = null;

        /// <summary>
        /// The host services, as the module resolved them.
        /// </summary>
        private Puzzle.Predefine.Interfaces.Services.Order.IOrderService TradeAPI => FlashOrderBoxModule.OrderService;
        /// <summary>
        /// Like TradeAPI above, these read the module's static property on every access instead of
        /// caching it. Each call therefore sees whatever service the module holds at that moment.
        /// </summary>
        private Puzzle.Predefine.Interfaces.Services.Quote.IQuoteService QuoteAPI => FlashOrderBoxModule.QuoteService;
        private IAccountService AccountAPI => FlashOrderBoxModule.AccountService;
        /// <summary>
        /// The catch blocks here log through this property, so their logging needs
        /// FlashOrderBoxModule.CommonLogs to be set when they run.
        /// </summary>
        private ICommonLogs commonLogs => FlashOrderBoxModule.CommonLogs;

        /// <summary>
        /// Order settings (stop, trailing, OCO, chasing); the constructor binds the setting panels
        /// to it.
        /// </summary>
        public ViewModels.OrderSettingViewModel OrderSetting = null;
        /// <summary>
        /// 可使用之ATM策略清單 格式 ATM1,ATM2,ATM3
        /// </summary>
        private string ATM_Strategy = "";

        /// <summary>
        /// 有訂閱商品商品
        /// </summary>
        public string SubedSymbol = "";

        /// <summary>
        /// 使用HOT預設商品，如果目前訂閱商品被刪除，則訂閱HOT商品
        /// </summary>
        public string strHotSymbol = "";

        /// <summary>
        /// 確認換價視窗
        /// </summary>
        public ChangeOrderWindow changeOrderWin = null;


        #region revise window size funtion variable
        /// <summary>
        /// 視窗的價位數字會超過上下限和價格有關係 目前還沒加入
        /// </summary>
        private int digit_len = -1;
        /// <summary>
        /// 視窗的價位數字會超過上下限和價格有關係 目前還沒加入
        /// </summary>
        private decimal ticksize = 0;
        #endregion
        /// <summary>
        /// 持倉
        /// </summary>
        public Dictionary<string, Dictionary<string, PositionShow>> positionbyAccount = new Dictionary<string, Dictionary<string, PositionShow>>();

        /// <summary>
        /// 經紀商
        /// </summary>
        public Dictionary<string, string> dic_BrokeridAccount = new Dictionary<string, string>();


        #region get from market data
        private string strTradePrice = "";
        private string strHighPrice = "";
        private string strLowPrice = "";
        private string strUpperLimitPrice = "";
        private string strLowerLimitPrice = "";
        #endregion

        #region registrable message variable
        /// <summary>
        /// 快票是哪一邊對價進出場
        /// </summary>
        public string strRpWinPrice = "";
        public int nRpSide = 0;
        public int IncrementQty = 1;
        #endregion
        /// <summary>
        /// 是否已訂閱
        /// </summary>
        public bool bSub = false;
        /// <summary>
        /// 是否連線
        /// </summary>
        public bool bConn = false;
        /// <summary>
        /// 是否訂閱買賣價清單
        /// </summary>
        public bool bSubPriceList = false;
        /// <summary>
        /// 正在修改或新增委託單中
        /// </summary>
        private bool bUnderOrder = false;

        //調多價位狀態需求
        private bool bOnOrder = false;
        /// <summary>
        /// 價格框裡面委託數量及未成交價量明細
        /// </summary>
        public bool bOtherOrder = true;

        /// <summary>
        /// 主單委託數量及未成交價量明細
        /// </summary>
        public bool bMainOrder = false;
        public int nOrderNum = 7;

        /// <summary>
        /// 子單委託價量明細
        /// </summary>
        public Int64[] AskPrice = new Int64[] { };
        /// <summary>
        /// 子單委託價量明細
        /// </summary>
        public Int64[] BidPrice = new Int64[] { };
        /// <summary>
        /// 賣方量
        /// </summary>
        public Dictionary<Int64, int> AskPriceVolume = new Dictionary<Int64, int>();
        /// <summary>
        /// 購買量
        /// </summary>
        public Dictionary<Int64, int> BidPriceVolume = new Dictionary<Int64, int>();
        /// <summary>
        /// 賣方各檔口數
        /// </summary>
        public Dictionary<Int64, int> AskPriceCount = new Dictionary<Int64, int>();
        /// <summary>
        /// 購買者各檔口數
        /// </summary>
        public Dictionary<Int64, int> BidPriceCount = new Dictionary<Int64, int>();

        /// <summary>
        /// 賣出 1 價
        /// </summary>
        public Int64 bestBid = Int64.MinValue;
        /// <summary>
        /// 購買 1 價
        /// </summary>
        public Int64 bestAsk = Int64.MinValue;

        /// <summary>
        /// bid quantity
        /// </summary>
        private int m_bidQuantity = 0;
        /// <summary>
        /// ask quantity
        /// </summary>
        private int m_askQuantity = 0;

        /// <summary>
        /// 1:Up -1:Down
        /// </summary>
        private int m_flagOfBuySell = 0;

        /// <summary>
        /// 中心點價格
        /// </summary>
        private Int64 nCenterPrice = Int64.MinValue;
        /// <summary>
        /// 交易價格
        /// </summary>
        private Int64 tradingPrice = Int64.MinValue;
        /// <summary>
        /// 市場中間價
        /// </summary>
        private Int64 midPrice = Int64.MinValue;
        /// <summary>
        /// 預估開盤價
        /// </summary>
        private Int64 simPrice = Int64.MinValue;
        /// <summary>
        /// 當日最高價
        /// </summary>
        private Int64 highPrice = Int64.MinValue;
        /// <summary>
        /// 當日最低價
        /// </summary>
        private Int64 lowPrice = Int64.MinValue;
        /// <summary>
        /// 開盤價
        /// </summary>
        private Int64 openingPrice = Int64.MinValue;        
        /// <summary>
        /// 昨日收盤價
        /// </summary>
        private Int64 yClosedPrice = Int64.MinValue;
        /// <summary>
        /// 目前策略單的中心價，現撤現掛時會使用
        /// </summary>
        private Int64 centerLinePrice = Int64.MinValue;
        /// <summary>
        /// 用於判斷上次的中心價 自動撤單後會發下一張？
        /// </summary>
        private Int64 last_centerLinePrice = Int64.MinValue;

        /// <summary>
        /// 上次成交量
        /// </summary>
        private int tradeVolume = 0;
        /// <summary>
        /// 目前累積量
        /// </summary>
        private Int64 tradingQuantity = 0;
        /// <summary>
        /// tradeVolume開頭的變數都沒用到 資料會由每個變數帶入各自所屬的面板
        /// </summary>
        private string iv = "";
        private string biv = "";
        private string siv = "";
        private string miv = "";
        private string delta = "";
        private string gamma = "";
        private string theta = "";
        private string vega = "";
        private string rho = "";

        /// <summary>
        /// 歷程資訊 沒用到
        /// </summary>
        private DateTime yesterdayDate = new DateTime(2000, 1, 1);

        /// <summary>
        /// 判斷是否還在模擬撮合用的倒初始化
        /// </summary>
        private bool bSetScoll = true;

        /// <summary>
        /// 價格上升旗標
        /// </summary>
        private bool bPriceUp = false;
        /// <summary>
        /// 價格下降旗標
        /// </summary>
        private bool bPriceDown = false;

        /// <summary>
        /// 商品群組代號
        /// </summary>
        public string strGroupID = "";

        #region fot APP common
        /// <summary>
        /// 資料表字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_DataGridFontSize = Func.GetAppCommonProperty("FastOrderBox_DataGridFontSize", "9pt").ToString();
        /// <summary>
        /// 滑鼠移至資料表時的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_DataGridMouseMoveFontSize = Func.GetAppCommonProperty("FastOrderBox_DataGridMouseMoveFontSize", "0.75pt").ToString();
        /// <summary>
        /// 最佳一檔齊瞬間放大資料表高亮度的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_DataGridHighLightFontSize = Func.GetAppCommonProperty("FastOrderBox_DataGridHighLightFontSize", "1pt").ToString();
        /// <summary>
        /// 資料表列高
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_DataGridRowHeight = Func.GetAppCommonProperty("FastOrderBox_DataGridRowHeight", "9.75pt").ToString();
        /// <summary>
        /// Combobox的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_ComboboxFontSize = Func.GetAppCommonProperty("FastOrderBox_ComboboxFontSize", "10.5pt").ToString();
        /// <summary>
        /// 五檔下方一般Label的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_LabelFontsize = Func.GetAppCommonProperty("FastOrderBox_LabelFontsize", "10.5pt").ToString();
        /// <summary>
        /// 五檔下方Item-PriceList的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_PriceFontsize = Func.GetAppCommonProperty("FastOrderBox_PriceFontsize", "10.5pt").ToString();
        /// <summary>
        /// 五檔下方Item-Bid/Ask Button的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_BidAskFontsize = Func.GetAppCommonProperty("FastOrderBox_BidAskFontsize", "10.5pt").ToString();
        /// <summary>
        /// 五檔下方Item-撤單Label的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_CancelFontsize = Func.GetAppCommonProperty("FastOrderBox_CancelFontsize", "10.5pt").ToString();
        /// <summary>
        /// 五檔下方Item-TextBox的字型大小
        /// 此為sample應用方式
        /// </summary>
        private string FastOrderBox_QtyFontsize = Func.GetAppCommonProperty("FastOrderBox_QtyFontsize", "10.5pt").ToString();
        #endregion
        /// <summary>
        /// 中心價上下檔號
        /// </summary>
        private int nGridDataCount = 13;
        /// <summary>
        /// 五義的canceled total
        /// </summary>
        public Dictionary<string, Dictionary<string, ExecutionReport>> reportDict = null;

        /// <summary>
        /// 五義用來紀錄每筆執行報告的總量
        /// </summary>
        private Int64 m_tradeVolume = 0;
        public Dictionary<string, int> dict_symbol_flagOfBuySell = new Dictionary<string, int>();

        /// <summary>
        /// 五義中量最大值
        /// </summary>
        public int m_PricebyVolMax = 0;
        /// <summary>
        /// 五義絕對量最大值
        /// </summary>
        public int m_PriceVolMax = 0;
        /// <summary>
        /// 五義各報價方的最低量?
        /// </summary>
        public int m_MarketMax = 0;

        /// <summary>
        /// execution report 的賣方可撮合量
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> mapSellMatchQty = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// execution report 的買方可撮合量
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> mapBuyMatchQty = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>
        /// 用於判斷委託中的價格是否被改善
        /// </summary>
        public string changeVolumePrice = "";

        /// <summary>
        /// 表格每一欄的高度
        /// </summary>
        private double m_rowHeight = 21;
        /// <summary>
        /// 字體大小
        /// </summary>
        private double m_fontSize = 12;

        /// <summary>
        /// 無功用?
        /// </summary>
        private int compressLevel = 0;

        /// <summary>
        /// Copied into Highlightdigit of each ladder row built by the constructor and by
        /// ChangeSize. Changing it afterwards affects only rows created later.
        /// </summary>
        private int highlightdigit = 1;
        /// <summary>
        /// 判斷第一次報價時，需要將中心點提前至第一次報價的值
        /// </summary>
        private bool isFirstQuote = true;

        /// <summary>
        /// 判斷是否是初始化狀態，初始化狀態需要讀取app端傳入的商品代號
        /// </summary>
        private bool isFirstSetPrice = true;

        /// <summary>
        /// App Extended Resource
        /// </summary>
        public string AppExtendedResources = Func.GetAppCommonProperty("AppExtendedResources", "").ToString();

        /// <summary>
        /// 滾輪幅度
        /// </summary>
        private int WheelScrollLine = 2;

        /// <summary>
        /// 計算剩餘未成交量深度 1:Level 2:Volume
        /// </summary>
        public int SnapshotCalcDepth = 1;

        public int SnapshotFilter = 1;

        public string SnapshotType = "0";

        /// <summary>
        /// 快速鍵組合
        /// </summary>
        public Dictionary<string, Dictionary<long, string>> dict_symbol_alert = new Dictionary<string, Dictionary<long, string>>();
                #region 五義

        /// <summary>
        /// 出價Hot key快速成交
        /// </summary>
        private Dictionary<long, DateTime> dict_price_time_bid = new Dictionary<long, DateTime>();

        /// <summary>
        /// 要價Hot key快速刪除
        /// </summary>
        private Dictionary<long, DateTime> dict_price_time_ask = new Dictionary<long, DateTime>();
        /// <summary>
        /// 單一交易帳號
        /// broker_account_1
        /// broker_account_2
        /// </summary>
        public ConcurrentDictionary<string, AccountDataViewModel> accountMap = new ConcurrentDictionary<string, AccountDataViewModel>();
        /// <summary>
        /// 群組交易帳號
        /// </summary>
        public ConcurrentDictionary<string, AccountDataViewModel> accountGroupMap = new ConcurrentDictionary<string, AccountDataViewModel>();
        /// <summary>
        /// 群組交易帳號細節
        /// key= group account id
        /// value= [broker_account_1,broker_account_2,broker_account_3]
        /// </summary>
        public ConcurrentDictionary<string, List<string>> accountGroupDetail = new ConcurrentDictionary<string, List<string>>();


        #region greeks
        /// <summary>
        /// 五義 svndid
        /// account/sdndid/matchquality
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> mapSellQty = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// 五義 bvndid
        /// account/bvndid/matchquality
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> mapBuyQty = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// symbol->account->svndid->matchquality
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> mapSellQty_L = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// symbol->account->svndid->matchquality
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> mapBuyQty_L = new Dictionary<string, Dictionary<string, int>>();
        public Dictionary<string, Dictionary<string, Dictionary<string, ExecutionReport>>> reportMapbyPrice = new Dictionary<string, Dictionary<string, Dictionary<string, ExecutionReport>>>();
        public Dictionary<string, ExecutionReport> reportMap = new Dictionary<string, ExecutionReport>();
        #endregion

        public bool enableChangeBuyVolume = false;
        public bool enableChangeSellVolume = false;
        public bool enableChangePrice = false;
        /// <summary>
        /// Set when a report cell's mouse-down ended a move; the mouse-up of that click then opens
        /// no change-quantity popup.
        /// </summary>
        private bool changePriceEnded = false;

        /// <summary>
        /// AppSetting FlashOrderBox_ShowQuoteInfo
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowQuoteInfo = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowMarketBidAskButton
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowMarketBidAskButton = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowBidAskButton
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowBidAskButton = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowFlatButton
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowFlatButton = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowCloseNetButton
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowCloseNetButton = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowReverseButton
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowReverseButton = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowAutoChasing
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowAutoChasing = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowATMStrategy
        /// 0: Hide
        /// 1: Show
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowATMStrategy = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_AutoCenterPrice
        /// 0: 需手動調整中心價
        /// 1: 自動對齊最優五檔
        /// default: 1
        /// </summary>
        private string FlashOrderBox_AutoCenterPrice = "1";

        /// <summary>
        /// AppSetting FlashOrderBox_ShowGroupAccountSetting 快版新增群組帳號設定功能開關
        /// 0: disable
        /// 1: enable
        /// default: 1
        /// </summary>
        private string FlashOrderBox_ShowGroupAccountSetting = "1";
        #endregion

        /// <summary>
        /// 5義上一次的中心線
        /// </summary>
        private int nGridDataCount_old = 0;

        /// <summary>
        /// 變更表格大小
        /// </summary>
        private bool isFirstTimeChangeSize = true;

        /// <summary>
        /// 首次設定價格
        /// </summary>
        private bool SetFirstPrice = false;

        /// <summary>
        /// 是否重設為指定商品的初始狀態?
        /// </summary>
        private bool isResetData = false;

        /// <summary>
        /// 目前狀態是重設為指定商品的初始狀態?
        /// </summary>
        private bool alreadyResetData = false;

        /// <summary>
        /// 交易帳號
        /// </summary>
        public Puzzle.Predefine.Domains.Services.Order.TradingAccount m_tradingAccount = null;

        /// <summary>
        /// 鎖定的經紀商代號
        /// </summary>
        public string lock_brokerID = "";
        /// <summary>
        /// 鎖定的帳號
        /// </summary>
        public string lock_accountID = "";

        /// <summary>
        /// 首次佈局控制項
        /// </summary>
        private bool isFirstPositionTrack = true;

        /// <summary>
        /// 商品的intra
        /// </summary>
        private SymbolInfoBase temp_symbolInfoBase = null;
        /// <summary>
        /// 判斷決定quote_summary第一次佈局位置
        /// </summary>
        private bool isQuoteSummaryFirstOnGreeksData = true;
        /// <summary>
        /// 判斷決定quote_summary第一次佈局位置
        /// </summary>
        private bool isQuoteSummaryFirstOnQuoteData = true;

        /// <summary>
        /// 最高要價
        /// </summary>
        private Int64 ask_p_max = 0;
        /// <summary>
        /// 最低要價
        /// </summary>
        private Int64 ask_p_min = 0;
        /// <summary>
        /// 最高出價
        /// </summary>
        private Int64 bid_p_max = 0;
        /// <summary>
        /// 最低出價
        /// </summary>
        private Int64 bid_p_min = 0;

        /// <summary>
        /// 判斷是否發生價格被改善
        /// </summary>
        private bool afterChangeVolume = false;

        private List<ExecutionReport> tempReportList = new List<ExecutionReport>();
        private List<Position> tempPositionList = new List<Position>();


        /// <summary>
        /// 多價位狀態中量調合用的出價價位字典
        /// </summary>
        private Dictionary<decimal, List<decimal>> dict_bid_merge_price = new Dictionary<decimal, List<decimal>>();
        /// <summary>
        /// 多價位狀態中量調合用的要價價位字典
        /// </summary>
        private Dictionary<decimal, List<decimal>> dict_ask_merge_price = new Dictionary<decimal, List<decimal>>();

        /// <summary>
        /// 所有實體單的報告清單
        /// </summary>
        private List<ExecutionReport> list_all_report = new List<ExecutionReport>();

        /// <summary>
        /// 處理回報輔助類別
        /// </summary>
        public readonly ReportHelper reportHelper = new ReportHelper();

        private Dictionary<string, decimal> dict_acc_ExcessEquity = new Dictionary<string, decimal>();
        private bool isFirstLoaded = false;
        /// <summary>
        /// 確認首次讀取工作已完成
        /// </summary>
        private bool isLoaded = false;


        /// <summary>
        /// 用於控制position_grid scroll bar的捲動
        /// </summary>
        private ScrollViewer scrollViewer_position = null;

        /// <summary>
        /// 用於控制quote_grid scroll bar的捲動
        /// </summary>
        private ScrollViewer scrollViewer_quote = null;

        /// <summary>
        /// 漏網之魚源頭-強制影響回收記憶體
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// 存放layout傳到別台機器
        /// </summary>
        private LayoutSave layoutSave = new LayoutSave();

        /// <summary>
        /// Master copies of the settings-menu items, holding the real check state and visibility.
        /// Menu_Opened shows fresh copies of them, and Item2_Click writes a copy's check back to
        /// its master before applying it.
        /// </summary>
        private List<MenuItem> list_menuItem = new List<MenuItem>();

        /// <summary>
        /// Kept apart from the list so its Visibility can be set on its own. SetSettingItem
        /// collapses it unless the current trading account is a group account.
        /// </summary>
        private MenuItem item_ShowGroupAccountSetting = null;


        public string m_broker = "";
        public string m_account = "";

        private string m_symbol = "";

        private decimal m_ticksize = 0;

        /// <summary>
        /// Ticket的choose price
        /// </summary>
        private decimal m_price = 0;

        /// <summary>
        /// 五義資料來源
        /// </summary>
        private QuoteDataViewModel m_data = null;

        /// <summary>
        /// 快票交易的identitification
        /// 自動產生時確認是否已存在
        /// (有在list裡頭)
        /// </summary>
        private string uid = "";

        /// <summary>
        /// 用於關閉側邊欄位的下限
        /// </summary>
        private double change_offset = 50;

        /// <summary>
        /// true:在Grid裡插入HOT單
        /// false:在Grid裡解除HOT單
        /// 用於固定中心值在HOT單位置
        /// </summary>
        private int IsHOT = 0;


        #region 批次取消
        /// <summary>
        /// 批次類計時器 用app global的設定來取消或暫停
        /// </summary>
        private DispatcherTimer close_timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(0.30) };
        #endregion



        private ContextMenu menu_buy_market = new ContextMenu();
        private ContextMenu menu_sell_market = new ContextMenu();
        private ChangeOrderWindow changeOrderWindow = null;
        private System.Threading.Timer setColumnWidthTimer_position = null;
        private System.Threading.Timer setColumnWidthTimer_quote = null;
        private decimal ChangeOrderPrice = 0;

        private bool isColumnHeader = false;

        /// <summary>
        /// 儲存選取按鈕權值用
        /// </summary>
        private string SelectedGreeks = "";

        /// <summary>
        /// 五義
        /// 初始化fast order box
        /// 初始化visual基礎資料
        /// 設定固定常數
        /// </summary>
        /// <param name="eventPlatformFactory">事件註冊</param>
        public FlashOrderBoxView(IEventPlatformFactory eventPlatformFactory)
        {
            // Must run first: every following step reaches named XAML elements such as myDataGrid,
            // dataGrid_position and the stack panels, which exist only after the markup is loaded.
            this.InitializeComponent();

            InitializeAccountDataViewModel();
            InitializeQuoteSummaryDataViewModel();
            // OrderSetting is null until this call, so it has to come before the stack panels and
            // setting grids take it as DataContext below. Swapping the order would bind them to
            // null.
            InitializeOrderSettingViewModel();

            // The ladder starts with nGridDataCount rows, 13 at this point, all with empty prices.
            // ChangeSize later grows or shrinks this collection to fit the grid height.
            QuoteDataGridItemsSource = new ObservableCollection<QuoteDataViewModel>();
            //nGridDataCount:商品上中下心價的各價位上下檔號 預設為13檔(最低，最大無限)
            for (int id = 0; id < nGridDataCount; id++)
            {
                QuoteDataViewModel data = new QuoteDataViewModel();
                // Each row gets fixed colour indexes for Color_Bid, Color_Ask, Color_TBid and
                // Color_TAsk. ChangeSize sets the Bid and Ask indexes again on every resize.
                data.Color_Bid = (int)OrderBookTextColorEnum.ColorIndex3;
                data.Color_Ask = (int)OrderBookTextColorEnum.ColorIndex1;
                data.Color_TBid = (int)OrderBookTextColorEnum.ColorIndex19;
                data.Font_Size = m_fontSize;
                data.Color_TAsk = (int)OrderBookTextColorEnum.ColorIndex18;
                data.Highlightdigit = highlightdigit;
                data.Symbol = this.Symbol;
                data.Price = "";
                data.PriceLong = 0;
                data.ini();
                QuoteDataGridItemsSource.Add(data);
            }
            // The grid is bound to this same collection instance, so ChangeSize's Insert and
            // RemoveAt calls show up through collection notifications without rebinding.
            myDataGrid.ItemsSource = QuoteDataGridItemsSource;

            _gobalSetting = FlashOrderBoxModule.GobalSetting;

            #region 批價顯示
            // All ten stack panels and both setting grids share one OrderSetting instance as their
            // data source.
            this.stackPanel1.DataContext = this.OrderSetting;
            this.stackPanel2.DataContext = this.OrderSetting;
            this.stackPanel3.DataContext = this.OrderSetting;
            this.stackPanel4.DataContext = this.OrderSetting;
            #endregion

            #region 批量顯示
            this.stackPanel5.DataContext = this.OrderSetting;
            this.stackPanel6.DataContext = this.OrderSetting;
            this.stackPanel7.DataContext = this.OrderSetting;
            this.stackPanel8.DataContext = this.OrderSetting;
            #endregion

            #region 批次調整五義報價區ticket的數值設定
            this.stackPanel9.DataContext = this.OrderSetting;
            this.stackPanel10.DataContext = this.OrderSetting;
            #endregion

            this.grid_order_setting.DataContext = this.OrderSetting;
            this.grid_oco_trailing_setting.DataContext = this.OrderSetting;
            // The account grid shows accountDatas. dataGrid_position was bound to the separate
            // accountDataViewModels collection in InitializeAccountDataViewModel.
            this.dataGrid_account.ItemsSource = accountDatas;
            this.Tag = this.NoSymbolString;
            // The whole view binds to viewModel. The handler attached next relabels the quantity
            // buttons whenever NumberSetterOperatingType changes on its
            // NumberSetterControlViewModel.
            this.DataContext = this.viewModel;
            this.viewModel.NumberSetterControlViewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            // Read as a string with default "0" and parsed to an int before being cast to
            // NumberSetterOperatingTypeEnum. A value that does not parse leaves the view model's
            // own default in place.
            string numberSetterOperatingType = Func.GetAppCommonProperty("FlashOrderBox_NumberSetterOperatingType", "0").ToString();
            int numberSetterOperatingType_int = 0;
            if (int.TryParse(numberSetterOperatingType, out numberSetterOperatingType_int))
                this.viewModel.NumberSetterControlViewModel.NumberSetterOperatingType = (NumberSetterOperatingTypeEnum)numberSetterOperatingType_int; 

            #region get event platform instance
            //start event subscriptions
            changeSymbolPlatform = eventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.EP_CHANGE_SYMBOL);
            // Only the order-type-matrix channel is subscribed here, to OnOrderTypeMatrixUpdate.
            // changeSymbolPlatform is fetched and kept in its field.
            orderTypeMatrixPlatform = eventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.EP_ORDER_TYPE_MATRIX);
            orderTypeMatrixPlatform.Subscribe(OnOrderTypeMatrixUpdate);
            #endregion
            SubscriptionEvent();
            #region 接收app global版本變數
            // Initial selections of the position-effect, stop and trailing combo boxes: the first,
            // second and second item.
            this.combobox_PositionEffect.SelectedIndex = 0;
            this.combobox_Stop.SelectedIndex = 1;
            this.combobox_trailing.SelectedIndex = 1;
            // Each display switch is read from the app-common properties with "1" as default. The
            // checks below hide a part only on an exact "0", so any other value shows it. The
            // flat, close-net and reverse buttons are the exception: ChangeGridFlatReverseWidth
            // shows them only on an exact "1".
            FlashOrderBox_ShowQuoteInfo = Func.GetAppCommonProperty("FlashOrderBox_ShowQuoteInfo", "1").ToString();
            FlashOrderBox_ShowMarketBidAskButton = Func.GetAppCommonProperty("FlashOrderBox_ShowMarketBidAskButton", "1").ToString();
            FlashOrderBox_ShowBidAskButton = Func.GetAppCommonProperty("FlashOrderBox_ShowBidAskButton", "1").ToString();
            FlashOrderBox_ShowFlatButton = Func.GetAppCommonProperty("FlashOrderBox_ShowFlatButton", "1").ToString();
            FlashOrderBox_ShowCloseNetButton = Func.GetAppCommonProperty("FlashOrderBox_ShowCloseNetButton", "1").ToString();
            FlashOrderBox_ShowReverseButton = Func.GetAppCommonProperty("FlashOrderBox_ShowReverseButton", "1").ToString();
            FlashOrderBox_ShowAutoChasing = Func.GetAppCommonProperty("FlashOrderBox_ShowAutoChasing", "1").ToString();
            FlashOrderBox_AutoCenterPrice = Func.GetAppCommonProperty("FlashOrderBox_AutoCenterPrice", "1").ToString();
            FlashOrderBox_ShowATMStrategy = Func.GetAppCommonProperty("FlashOrderBox_ShowATMStrategy", "1").ToString();
            // Set to "1" instead of being read from the properties, so each new instance starts
            // with this switch on.
            FlashOrderBox_ShowGroupAccountSetting = "1";

            if (FlashOrderBox_ShowQuoteInfo == "0") this.dataGrid_quote.Visibility = Visibility.Collapsed;

            if (FlashOrderBox_ShowMarketBidAskButton == "0") this.grid_market_bid_ask_button.Visibility = Visibility.Collapsed;

            if (FlashOrderBox_ShowBidAskButton == "0") this.grid_buy_sell_button.Visibility = Visibility.Collapsed;

            // Applies the three switches read above to the flat, close-net and reverse buttons and
            // to their column widths.
            ChangeGridFlatReverseWidth();

            //移除自動追價模式
            if (FlashOrderBox_ShowAutoChasing == "0")
            {
                checkBox_chase.Visibility = Visibility.Collapsed;
                // Hiding the checkbox also turns chasing off in OrderSetting, so the hidden
                // control cannot leave chasing active.
                this.OrderSetting.EnableChase = false;
            }

            //移除ATM Strategy功能按鈕
            if (FlashOrderBox_ShowATMStrategy == "0")
            {
                grid_atm_strategy.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting1.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting2.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting3.Visibility = Visibility.Collapsed;
            }
            // The global permanent flag defaults to "0". Chasing is therefore hidden and switched
            // off unless that flag holds another value, even when FlashOrderBox_ShowAutoChasing is
            // "1".
            string EnableChasingSetting = Func.GetAppGlobalPermanentData("EnableChasingSetting", "0", false);
            if (EnableChasingSetting == "0")
            {
                checkBox_chase.Visibility = Visibility.Collapsed;
                this.OrderSetting.EnableChase = false;
            }

            //初始化計時器
            close_timer.Tick += Close_timer_Tick;

            #endregion

            // The menu starts empty. Menu_Opened fills it from list_menuItem each time it opens,
            // so it shows no entries while that list is empty.
            grid_main.ContextMenu = CreateContextMenu();

            #region 監聽訊息
            // Registers this view for the two named messages about column visibility and column
            // order.
            I4Framework.Func.RegisterMessage(this, "FlashOrderBox_ColumnVisible", false);
            I4Framework.Func.RegisterMessage(this, "FlashOrderBox_ColumnOrder", false);
            #endregion
            ChangeGridVisibleByRecord();
            RestoreColumnSetting();

        }
        /// <summary>
        /// 右鍵選單
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateContextMenu()
        {
            // Only the Opened handler is attached; the items are created on each opening rather
            // than once.
            var menu = new ContextMenu();
            menu.Opened += Menu_Opened;
            return menu;
        }


        /// <summary>
        /// Rebuilds the menu on each opening from list_menuItem, so it always shows the masters'
        /// current header, check and visibility. Each copy's Tag points at its master, which
        /// Item2_Click uses to pass the click back.
        /// </summary>
        private void Menu_Opened(object sender, RoutedEventArgs e)
        {
            var item0 = sender as ContextMenu;
            foreach (MenuItem mitem in item0.Items)
            {
                // Click is detached from the previous copies before they are cleared, so the
                // discarded items keep no delegate pointing back at this view.
                mitem.Click -= Item2_Click;
            }
            item0.Items.Clear();
            foreach (MenuItem item in list_menuItem)
            {
                var item2 = new MenuItem();
                item2.Header = item.Header;
                item2.IsCheckable = item.IsCheckable;
                item2.StaysOpenOnClick = item.StaysOpenOnClick;
                item2.Click += Item2_Click;
                item2.IsChecked = item.IsChecked;
                item2.Tag = item;
                // Copying Visibility keeps the group-account entry hidden in the menu while its
                // master is collapsed.
                item2.Visibility = item.Visibility;

                item0.Items.Add(item2);
            }
        }

        /// <summary>
        /// With IsCheckable set, WPF toggles IsChecked before raising Click, so the copy already
        /// holds the new state. That state is copied to the master, and then Item_Click applies it
        /// with a null event argument.
        /// </summary>
        private void Item2_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            // Copies built by Menu_Opened always carry a Tag; this guard skips any item without
            // one.
            if (item.Tag != null)
            {
                MenuItem item2 = (item.Tag) as MenuItem;
                item2.IsChecked = item.IsChecked;
                Item_Click(item2, null);
            }
        }

        /// <summary>
        /// Fills list_menuItem with one checkable item per switch the constructor reads. Built on
        /// the first load only, so later loads keep the items and their checks.
        /// </summary>
        private void SetSettingItem()
        {
            if (list_menuItem.Count > 0)
                return;
            // Items are checked on != "0" for quote info, market and bid-ask buttons, chasing and
            // ATM strategy. They are checked on == "1" for the flat, close-net, reverse and
            // auto-center switches. A stored "2" therefore checks ShowQuoteInfo but leaves
            // ShowFlatButton unchecked, matching how ChangeGridFlatReverseWidth treats that
            // button.
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowQuoteInfo", Func.GetResource("FlashOrderBox.Setting.ShowQuoteInfo", "显示报价信息"), FlashOrderBox_ShowQuoteInfo != "0"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowMarketBidAskButton", Func.GetResource("FlashOrderBox.Setting.ShowMarketBidAskButton", "显示市价买卖按钮"), FlashOrderBox_ShowMarketBidAskButton != "0"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowBidAskButton", Func.GetResource("FlashOrderBox.Setting.ShowBidAskButton", "显示买卖价按钮"), FlashOrderBox_ShowBidAskButton != "0"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowFlatButton", Func.GetResource("FlashOrderBox.Setting.ShowFlatButton", "显示全平按钮"), FlashOrderBox_ShowFlatButton == "1"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowCloseNetButton", Func.GetResource("FlashOrderBox.Setting.ShowCloseNetButton", "显示平净仓按钮"), FlashOrderBox_ShowCloseNetButton == "1"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowReverseButton", Func.GetResource("FlashOrderBox.Setting.ShowReverseButton", "显示反手按钮"), FlashOrderBox_ShowReverseButton == "1"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowAutoChasing", Func.GetResource("FlashOrderBox.Setting.ShowAutoChasing", "显示自动追价"), FlashOrderBox_ShowAutoChasing != "0"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_AutoCenterPrice", Func.GetResource("FlashOrderBox.Setting.AutoCenterPrice", "自动对齐最优五档"), FlashOrderBox_AutoCenterPrice == "1"));
            list_menuItem.Add(CreateSettingItem("FlashOrderBox_ShowATMStrategy", Func.GetResource("FlashOrderBox.Setting.ShowATMStrategy", "显示ATM策略"), FlashOrderBox_ShowATMStrategy != "0"));

            // Created apart from the list first, so its visibility can be decided before it is
            // added.
            item_ShowGroupAccountSetting = CreateSettingItem("FlashOrderBox_ShowGroupAccountSetting", Func.GetResource("FlashOrderBox.Setting.ShowGroupAccountSetting", "显示群组帐号设定"), FlashOrderBox_ShowGroupAccountSetting == "1");
            // Shown only for a group account; AcceptTradingAccount switches it on later accounts.
            if (m_tradingAccount == null || m_tradingAccount.AccountGroupType != AccountGroupType.GroupAccount)
                item_ShowGroupAccountSetting.Visibility = Visibility.Collapsed;
            // Added last, so the group-account switch is always the bottom entry of the menu.
            list_menuItem.Add(item_ShowGroupAccountSetting);
        }

        /// <summary>
        /// The Tag holds the setting key, which Item_Click stores the switch under.
        /// </summary>
        private MenuItem CreateSettingItem(string key, object header, bool isChecked)
        {
            MenuItem item = new MenuItem();
            item.Header = header;
            item.IsCheckable = true;
            item.IsChecked = isChecked;
            item.Tag = key;
            return item;
        }

        /// <summary>
        /// Applies a switch from the settings menu the way the constructor does and stores it
        /// under the key the constructor reads. e is null when called from Item2_Click.
        /// </summary>
        private void Item_Click(MenuItem item, RoutedEventArgs e)
        {
            try
            {
                // Tag holds the setting key here because Item2_Click passes the master item, not
                // the menu copy whose Tag is the master itself.
                string key = item.Tag.ToString();
                string value = item.IsChecked ? "1" : "0";
                // Checked maps to "1" and Visible, unchecked to "0" and Collapsed. The flat,
                // close-net and reverse cases ignore this visibility and let
                // ChangeGridFlatReverseWidth derive it from the stored strings.
                Visibility visibility = item.IsChecked ? Visibility.Visible : Visibility.Collapsed;
                switch (key)
                {
                    case "FlashOrderBox_ShowQuoteInfo":
                        FlashOrderBox_ShowQuoteInfo = value;
                        this.dataGrid_quote.Visibility = visibility;
                        break;
                    case "FlashOrderBox_ShowMarketBidAskButton":
                        FlashOrderBox_ShowMarketBidAskButton = value;
                        this.grid_market_bid_ask_button.Visibility = visibility;
                        break;
                    case "FlashOrderBox_ShowBidAskButton":
                        FlashOrderBox_ShowBidAskButton = value;
                        this.grid_buy_sell_button.Visibility = visibility;
                        break;
                    case "FlashOrderBox_ShowFlatButton":
                        FlashOrderBox_ShowFlatButton = value;
                        // The three button cases recompute all three columns together, because a
                        // shown button's width depends on how many of the others are shown.
                        ChangeGridFlatReverseWidth();
                        break;
                    case "FlashOrderBox_ShowCloseNetButton":
                        FlashOrderBox_ShowCloseNetButton = value;
                        ChangeGridFlatReverseWidth();
                        break;
                    case "FlashOrderBox_ShowReverseButton":
                        FlashOrderBox_ShowReverseButton = value;
                        ChangeGridFlatReverseWidth();
                        break;
                    case "FlashOrderBox_ShowAutoChasing":
                        FlashOrderBox_ShowAutoChasing = value;
                        // The global switch still hides chasing, as in the constructor.
                        if (value == "0" || Func.GetAppGlobalPermanentData("EnableChasingSetting", "0", false) == "0")
                        {
                            checkBox_chase.Visibility = Visibility.Collapsed;
                            this.OrderSetting.EnableChase = false;
                        }
                        else
                            checkBox_chase.Visibility = Visibility.Visible;
                        break;
                    case "FlashOrderBox_AutoCenterPrice":
                        // Read on every quote, so storing it is enough.
                        FlashOrderBox_AutoCenterPrice = value;
                        break;
                    case "FlashOrderBox_ShowATMStrategy":
                        FlashOrderBox_ShowATMStrategy = value;
                        // grid_atm_strategy follows the check directly, while its three settings
                        // panels are handled separately below.
                        grid_atm_strategy.Visibility = visibility;
                        if (value == "0")
                        {
                            grid_atm_strategy_setting1.Visibility = Visibility.Collapsed;
                            grid_atm_strategy_setting2.Visibility = Visibility.Collapsed;
                            grid_atm_strategy_setting3.Visibility = Visibility.Collapsed;
                        }
                        else
                            // Shows the settings panel of the strategy button still checked.
                            ToggleButton_Click(tBtn_atm1, null);
                        break;
                    case "FlashOrderBox_ShowGroupAccountSetting":
                        // The constructor does not read this switch from the settings, so it is
                        // only applied, the way AcceptTradingAccount does for a group account.
                        FlashOrderBox_ShowGroupAccountSetting = value;
                        grid_group_account.Visibility = visibility;
                        return;
                }
                // Stores "1" or "0" under the same key the constructor reads with
                // GetAppCommonProperty, so a later construction can start from this choice.
                Func.SetAppCommonProperty(key, value);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failure part-way leaves the earlier
                // field and visibility assignments in place.
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Shows only the flat, close-net and reverse buttons whose settings are "1". The three
        /// sit in one grid, a column each; a hidden button's column gets no width, so the shown
        /// ones share the row.
        /// </summary>
        private void ChangeGridFlatReverseWidth()
        {
            // Relies on the three buttons sharing one parent Grid, each in its own column.
            Grid grid = btn_flat.Parent as Grid;
            FrameworkElement[] buttons = { btn_flat, btn_closeNet, btn_reverse };
            // buttons and settings are parallel arrays: index i of one belongs to index i of the
            // other.
            string[] settings = { FlashOrderBox_ShowFlatButton, FlashOrderBox_ShowCloseNetButton, FlashOrderBox_ShowReverseButton };
            for (int i = 0; i < buttons.Length; i++)
            {
                bool show = settings[i] == "1";
                buttons[i].Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                // Example: flat and reverse on, close-net off gives widths 1*, 0, 1*, so the two
                // shown buttons take half the row each. With all three off, every column is zero
                // width and the row is empty.
                grid.ColumnDefinitions[Grid.GetColumn(buttons[i])].Width = show ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            }
        }

        /// <summary>
        /// 切換價量按鈕:price buy vol sell vol mid vol
        /// current value = viewModel.NumberSetterControlViewModel.NumberSetterOperatingType
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName == "NumberSetterOperatingType")
            {
                // is_set is true only in the Set mode. CheckNumberButtonContent gets it together
                // with each button's current content and returns the label to show.
                bool is_set = viewModel.NumberSetterControlViewModel.NumberSetterOperatingType == NumberSetterOperatingTypeEnum.Set;
                //FW1-179:FOB 報價區下方的價量切換鈕的文字需要調整
                btn_1.Content = CheckNumberButtonContent(is_set, btn_1.Content);
                btn_5.Content = CheckNumberButtonContent(is_set, btn_5.Content);
                btn_10.Content = CheckNumberButtonContent(is_set, btn_10.Content);
                btn_20.Content = CheckNumberButtonContent(is_set, btn_20.Content);
                btn_50.Content = CheckNumberButtonContent(is_set, btn_50.Content);
                btn_100.Content = CheckNumberButtonContent(is_set, btn_100.Content);

            }
        }

        //啟动滑鼠详细button增减价格
        private void buttonSpinner_price_Spin(object sender, SpinEventArgs e)
        {
            try
            {

                // An empty field leaves the price untouched, since there is nothing to step from.
                if (this.tbk_limitprice.Text == "" || this.tbk_limitprice.Text == null)
                    return;
                int direction = 0;
                // Increase steps one tick up; any other direction steps one tick down.
                if (e.Direction == SpinDirection.Increase)
                {
                    direction = 1;//增加价格
                }
                else
                {
                    direction = -1;//减少价格
                }
                decimal price = 0;
                // ConvertToTrade yields the price as an integer scaled by 10^10, and the scale is
                // divided back out here. Example: "100.5" becomes 1005000000000, then the string
                // "100.5" and the decimal 100.5. GetPriceByTick then moves that price one tick in
                // the chosen direction.
                Int64 converprice = TCoreAPI.Util.ConvertToTrade(Symbol, this.tbk_limitprice.Text);
                string currentprice = (converprice / 1e10).ToString();
                // If parsing fails, price stays 0 and the tick step starts from zero.
                decimal.TryParse(currentprice, out price);
                decimal newPrice = TCoreAPI.Util.GetPriceByTick(Symbol, price, direction);
                // Scaling back by 10^10 and casting to Int64 drops any digits beyond that
                // precision before ConvertToDisplay formats the text for the symbol.
                converprice = (Int64)(((decimal)newPrice) * 10000000000m);
                this.tbk_limitprice.Text = TCoreAPI.Util.ConvertToDisplay(Symbol, converprice);
            }
            catch (Exception ex)
            {
                this.commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Recomputes how many ladder rows fit the grid height and resizes QuoteDataGridItemsSource
        /// to match, then refreshes the ladder content. The first call only records the count.
        /// Later calls act only when the count changes and alreadyResetData is true.
        /// </summary>
        private void ChangeSize()
        {
            try
            {
                #region p手動硬寫出m_rowHeight(-是總高度扣掉一開始的欄位高度在除以欄位的高度+5 = 5檔共的欄位數?
                // One row height plus 2 more units are taken off the height, and a partial row
                // counts as a full one. Example with m_rowHeight 21: height 296 leaves 273,
                // exactly 13 rows. Height 300 leaves 277, which is 13.19 and rounds up to 14.
                if ((myDataGrid.ActualHeight - m_rowHeight - 2) % m_rowHeight == 0)
                    nGridDataCount = (int)((myDataGrid.ActualHeight - m_rowHeight - 2) / m_rowHeight);
                else
                    nGridDataCount = (int)((myDataGrid.ActualHeight - m_rowHeight - 2) / m_rowHeight) + 1;
                #endregion

                // The first call only sets nGridDataCount and returns, leaving the rows the
                // constructor built.
                if (this.isFirstTimeChangeSize == true)
                {
                    this.isFirstTimeChangeSize = false;
                    return;
                }
                // On the next call the count is only recorded, and if rows already exist nothing
                // is resized. Resizing starts with the first later call that sees a different
                // count.
                if (this.nGridDataCount_old == 0)
                {
                    this.nGridDataCount_old = this.nGridDataCount;
                    if (this.QuoteDataGridItemsSource.Count > 0)
                        return;
                }
                else if (this.nGridDataCount_old == this.nGridDataCount)
                    return;

                // The new count is recorded before the alreadyResetData test. A call that stops at
                // that test still updates nGridDataCount_old, so a later call at the same height
                // returns at the unchanged-count check.
                this.nGridDataCount_old = this.nGridDataCount;
                if (this.alreadyResetData == false)
                    return;

                #region 價格調整
                if (this.QuoteDataGridItemsSource != null)
                {
                    #region FlashOrderBox #44 初始化時沒有中心價需初始化
                    // With an empty collection, all nGridDataCount rows are built from scratch,
                    // with hand cursors on Cursor_TypeR and Cursor_TypeG.
                    if (this.QuoteDataGridItemsSource.Count == 0)
                    {
                        QuoteDataViewModel data = null;
                        for (int id = 0; id < this.nGridDataCount; id++)
                        {
                            data = new QuoteDataViewModel();
                            data.Cursor_TypeR = System.Windows.Input.Cursors.Hand;
                            data.Cursor_TypeG = System.Windows.Input.Cursors.Hand;
                            data.Color_Bid = (int)OrderBookTextColorEnum.ColorIndex3;
                            data.Color_Ask = (int)OrderBookTextColorEnum.ColorIndex1;
                            data.Color_TBid = (int)OrderBookTextColorEnum.ColorIndex19;
                            data.Color_TAsk = (int)OrderBookTextColorEnum.ColorIndex18;
                            data.Font_Size = m_fontSize;
                            data.Highlightdigit = this.highlightdigit;
                            data.Symbol = this.Symbol;
                            data.ini();
                            this.QuoteDataGridItemsSource.Add(data);

                        }
                    }
                    #endregion
                    else
                    {
                        #region p區分價格size, 將多出來的價格插入集合中
                        // Growing inserts the new rows at index 0 and shrinking removes from index
                        // 0, so the bottom rows stay put. Example: going from 13 to 15 rows
                        // inserts two empty rows at the top, and going back removes the two
                        // topmost rows, whatever they hold.
                        if (this.nGridDataCount > this.QuoteDataGridItemsSource.Count)
                        {
                            int nAdd = this.QuoteDataGridItemsSource.Count;
                            QuoteDataViewModel data = null;
                            for (int id = 0; id < this.nGridDataCount - nAdd; id++)
                            {
                                data = new QuoteDataViewModel();
                                data.Cursor_TypeR = System.Windows.Input.Cursors.Hand;
                                data.Cursor_TypeG = System.Windows.Input.Cursors.Hand;
                                data.Color_Bid = (int)OrderBookTextColorEnum.ColorIndex3;
                                data.Color_Ask = (int)OrderBookTextColorEnum.ColorIndex1;
                                data.Color_TBid = (int)OrderBookTextColorEnum.ColorIndex19;
                                data.Color_TAsk = (int)OrderBookTextColorEnum.ColorIndex18;
                                data.Highlightdigit = this.highlightdigit;
                                data.Symbol = this.Symbol;
                                data.ini();
                                this.QuoteDataGridItemsSource.Insert(0, data);

                            }
                        }
                        #endregion
                        #region p區分價格size, 將多餘的價格在集合中移除
                        else if (this.nGridDataCount < this.QuoteDataGridItemsSource.Count)
                        {
                            int nAdd = this.QuoteDataGridItemsSource.Count;
                            for (int id = 0; id < nAdd - this.nGridDataCount; id++)
                            {
                                // Guards RemoveAt against an empty collection. The loop count
                                // comes from the size read before any removal.
                                if (this.QuoteDataGridItemsSource.Count > 0)
                                    this.QuoteDataGridItemsSource.RemoveAt(0);
                            }
                        }
                        #endregion
                    }

                    #region 設定單欄位的數值
                    // Every row, old or new, gets the same bid, ask, price and down colour indexes
                    // and m_fontSize again. Rows inserted above get their font size only from this
                    // loop.
                    for (int id = 0; id < this.QuoteDataGridItemsSource.Count; id++)
                    {
                        this.QuoteDataGridItemsSource[id].Color_Bid = (int)OrderBookTextColorEnum.ColorIndex3;
                        this.QuoteDataGridItemsSource[id].Color_Ask = (int)OrderBookTextColorEnum.ColorIndex1;
                        this.QuoteDataGridItemsSource[id].Color_Price = (int)OrderBookTextColorEnum.ColorIndex16;
                        this.QuoteDataGridItemsSource[id].Color_Down = (int)OrderBookTextColorEnum.ColorIndex0;
                        this.QuoteDataGridItemsSource[id].Font_Size = m_fontSize;

                    }
                    #endregion
                    // Content is refreshed only once a center price exists and a symbol is set;
                    // otherwise the resized rows stay as built. The calls run in this order: price
                    // units around nCenterPrice, quantities, bid and ask volumes from
                    // AskPriceVolume and BidPriceVolume, greeks, then colours.
                    if (this.nCenterPrice != Int64.MinValue && this.Symbol != "")
                    {
                        #region 更新商品的定義
                        this.UpdateListPriceUnit(this.nCenterPrice, this.Symbol);
                        #endregion
                        #region 更新價位數量
                        this.UpdateListQty();
                        #endregion
                        #region 更新出價要價對應資料
                        this.UpdateBidAskList(this.Symbol, this.AskPriceVolume, this.BidPriceVolume);
                        #endregion
                        #region 更新Greeks Value
                        this.UpdateGreeks();
                        #endregion
                        #region update color
                        this.UpdateListColor(false);
                        #endregion

                    }
                }
                #endregion
            }

            catch (Exception e)
            {
                this.commonLogs.Error(this, e);
            }

        }

        private void SettingFontSize()
        {
            // FontSizeConverter turns the setting string into device-independent units at 96 per
            // inch. The default "9pt" becomes 9 × 96 / 72 = 12, the same as m_fontSize's initial
            // value. A string the converter cannot read throws here, as this method has no catch.
            m_fontSize = (double)(new System.Windows.FontSizeConverter()).ConvertFrom(FastOrderBox_DataGridFontSize);
        }

        #region 初始化表格
        /// <summary>
        /// 初始化五檔AccountDataViewModel
        /// </summary>
        private void InitializeAccountDataViewModel()
        {
            try
            {
                //position array
                SelectedAccount = new AccountDataViewModel();
                // The single position row starts cleared and is the first item of
                // accountDataViewModels, the collection dataGrid_position shows.
                SelectedAccount.AccountDataClear();
                accountDataViewModels.Add(SelectedAccount);
                dataGrid_position.ItemsSource = accountDataViewModels;
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }    

        /// <summary>
        /// 初始化報價摘要QuoteSummaryDataViewModel
        /// </summary>
        private void InitializeQuoteSummaryDataViewModel()
        {
            try
            {
                // One summary row for the subscribed symbol, shown in the quote grid.
                QuoteSummary = new QuoteSummaryDataViewModel();
                // Cleared before it is added, so the quote grid first shows an empty summary.
                QuoteSummary.ClearData();
                quoteSummaryDataViewModels.Add(QuoteSummary);
                dataGrid_quote.ItemsSource = quoteSummaryDataViewModels;
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// 初始化下單設定OrderSetting
        /// </summary>
        private void InitializeOrderSettingViewModel()
        {
            // The constructor sets it as DataContext of the setting panels.
            OrderSetting = new ViewModels.OrderSettingViewModel();
        }
        #endregion
    }
}
