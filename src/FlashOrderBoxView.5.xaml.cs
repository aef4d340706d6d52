/*
 * Builds and scrolls the price ladder shown in the order grid. UpdateListPriceUnit places a centre
 * price in the middle row of QuoteDataGridItemsSource and fills the rows above and below with
 * prices nMergeTick apart, skipping any price that CheckCompressLevel hides at the current
 * compress level. It then calls UpdateListTradePrice, which writes the last traded price into the
 * rows near the top or bottom edge, sets the edge highlight colours, and recomputes the bPriceUp,
 * bPriceDown, bOnOrder and bUnderOrder flags. A mouse-wheel turn goes through ResetDatagrid, which
 * moves nCenterPrice, steps past hidden prices, rebuilds the rows and refreshes the dependent grid
 * data. ShowCenterLine colours the row at the centre-line price, and every method logs exceptions
 * instead of throwing.
 */
using FlashOrderBox.DataModels;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Interfaces.Services.Order;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Media.Animation;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;

#nullable disable
namespace FlashOrderBox.Views
{
  public partial class FlashOrderBoxView : SimpleSymbolWidget
  {
    /// <summary>
    /// This method is to update the prices in datagrid
    /// </summary>
    private void UpdateListPriceUnit(long centerPrice, string symbol)
    {
      // Rebuilds the price column around centerPrice. The centre row gets centerPrice itself, rows
      // above it get successively higher prices and rows below successively lower ones, and each
      // step passes nMergeTick to GetUpPrice or GetDownPrice. A price rejected by
      // CheckCompressLevel is stepped over without using up a row, so a compressed ladder packs
      // the visible prices into adjacent rows.
      try
      {
        int count = this.QuoteDataGridItemsSource.Count<QuoteDataViewModel>();
        // long.MinValue marks an unset centre: no row is touched, isFirstSetPrice keeps its value
        // and the trade-price pass is not run.
        if (centerPrice == long.MinValue)
          return;
        this.isFirstSetPrice = false;
        long l1 = centerPrice;
        decimal num1 = this.ticksize;
        decimal num2 = decimal.MaxValue;
        string str1 = "";
        string str2 = "";
        int num3 = 0;
        str2 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, l1, true, 0);
        // The centre row index is half the row count rounded up, minus one. With 20 rows this
        // gives 10 - 1 = 9, just above the middle pair; with 21 rows it gives 11 - 1 = 10, the
        // exact middle.
        if (this.nGridDataCount % 2 == 0)
          num3 = this.nGridDataCount / 2;
        else
          num3 = (this.nGridDataCount + 1) / 2;
        --num3;
        
        // Runs before the row loops, which consult CheckCompressLevel and through it the ask_p_
        // and bid_p_ range fields.
        this.GetBidAskMaxMinPrice();
        var d1 = Convert.ToDecimal(l1) / new decimal(10000000000L);

        // With one or two rows the centre index is 0, so no row is filled here;
        // UpdateListTradePrice still runs afterwards.
        if (num3 > 0)
        {
          int num4 = 0;
          this.QuoteDataGridItemsSource[num3].Price = TCoreAPI.Util.ConvertToDisplay2(symbol, l1, true, this.digit_len);
          this.QuoteDataGridItemsSource[num3].PriceLong = l1;
          long l2 = l1;
          int index1 = num3 - 1;
          int num5 = 0;
          // Walks upward from the row just above the centre to row 0. index1 only moves when the
          // price is shown, so a hidden price is replaced in the same row by the next higher one.
          // For example, take centre 100, one tick per step, compress level 2, best bid 98, best
          // ask 103 and a last trade elsewhere: 101 and 102 lie strictly inside the spread and are
          // skipped, so the row above the centre shows 103.
          while (index1 >= 0)
          {
            ++num5;
            l2 = this.GetUpPrice(symbol, l2, this.nMergeTick);
            str1 = TCoreAPI.Util.ConvertToDisplay2(symbol, l2, true, this.digit_len);
            var d2 = Convert.ToDecimal(l2) / new decimal(10000000000L);
            bool bShow = this.CheckCompressLevel(l2);

            if (bShow)
            {
              // The price is divided by 10000000000 and must then be at least ticksize (num1) and
              // at most num2. Otherwise the row is blanked with an empty Price and long.MinValue,
              // the unset marker that the other methods test for.
              if ((d2 != new decimal(long.MinValue) && (num2 == new decimal(long.MinValue) || d2 <= num2) && (num1 == new decimal(long.MinValue) || d2 >= num1)))
              {
                this.QuoteDataGridItemsSource[index1].Price = str1;
                this.QuoteDataGridItemsSource[index1].PriceLong = l2;
              }
              else
              {
                this.QuoteDataGridItemsSource[index1].Price = "";
                this.QuoteDataGridItemsSource[index1].PriceLong = long.MinValue;
              }
              --index1;
            }
          }
          l2 = l1;
          int index2 = num3 + 1;
          num5 = 0;
          // Mirror of the upward walk. It fills the rows from just below the centre to the last
          // row with successively lower prices, under the same skip and range rules.
          while (index2 <= count - 1)
          {
            ++num5;
            l2 = this.GetDownPrice(symbol, l2, this.nMergeTick);
            str1 = TCoreAPI.Util.ConvertToDisplay2(symbol, l2, true, this.digit_len);
            var d3 = Convert.ToDecimal(l2) / new decimal(10000000000L);
            bool bShow = this.CheckCompressLevel(l2);

            if (bShow)
            {
              if ((d3 != new decimal(long.MinValue) && (num2 == new decimal(long.MinValue) || d3 <= num2) && (num1 == new decimal(long.MinValue) || d3 >= num1)))
              {
                this.QuoteDataGridItemsSource[index2].Price = str1;
                this.QuoteDataGridItemsSource[index2].PriceLong = l2;
              }
              else
              {
                this.QuoteDataGridItemsSource[index2].Price = "";
                this.QuoteDataGridItemsSource[index2].PriceLong = long.MinValue;
              }
              ++index2;
            }
          }
        }
        // Runs after the plain ladder is written, because the edge rows it pins to the traded
        // price would otherwise be overwritten by the loops above.
        this.UpdateListTradePrice();
      }
      catch (System.Exception ex)
      {
        // A failure part-way, such as an index past the end of the rows, is logged, and the rows
        // written so far remain as they are.
        this.commonLogs.Error((object) this, ex);
      }
    }

    /// <summary>
    /// Decides whether price p_long gets a row at the current compressLevel. Level 0 shows every
    /// price. Level 1 hides prices inside the ask or bid price range that have no resting volume.
    /// Level 2 hides prices strictly between the best bid and the best ask. Level 3 keeps only
    /// prices that pass both tests. The last traded price is always shown, and an exception makes
    /// the answer false.
    /// </summary>
    private bool CheckCompressLevel(long p_long)
    {
      bool bShow = false;
      try
      {
        // When index 1 of both AskPrice and BidPrice is 0 or long.MinValue, the stricter test is
        // dropped and volume alone decides. The stricter test also requires the price to appear in
        // AskPrice or BidPrice.
        bool b_check_add_no_price = true;
        if (this.AskPrice.Length != 0 && (AskPrice[1] == 0 || this.AskPrice[1] == long.MinValue) && this.BidPrice.Length != 0 && (this.BidPrice[1] == 0 || this.BidPrice[1] == long.MinValue))
          b_check_add_no_price = false;

        if (this.compressLevel == 0)
          bShow = true;
        else if (compressLevel == 1)
        {
          #region 壓縮到只剩報價框

          // Level 1 applies only once all four range bounds are positive; until then the price is
          // shown. For example, with an ask range of 101 to 105 and a bid range of 95 to 99, the
          // price 100 lies outside both ranges and is shown. The price 103 with zero
          // AskPriceVolume is hidden.
          if (this.ask_p_max > 0L && this.ask_p_min > 0L && (this.bid_p_max > 0L && this.bid_p_min > 0L))
          {
            if ((this.ask_p_max >= p_long && this.ask_p_min <= p_long) || (this.bid_p_max >= p_long && this.bid_p_min <= p_long))
            {
              if (b_check_add_no_price)
              {
                if ((this.AskPrice.Contains(p_long) && this.AskPriceVolume.ContainsKey(p_long) && this.AskPriceVolume[p_long] > 0) || (this.BidPrice.Contains(p_long) && this.BidPriceVolume.ContainsKey(p_long) && this.BidPriceVolume[p_long] > 0))
                  bShow = true;
              }
              else
              {
                if ((this.AskPriceVolume.ContainsKey(p_long) && this.AskPriceVolume[p_long] > 0) || (this.BidPriceVolume.ContainsKey(p_long) && this.BidPriceVolume[p_long] > 0))
                  bShow = true;
              }
            }
            else
              bShow = true;
          }
          else
            bShow = true;
          #endregion
        }
        else if (compressLevel == 2)
        {
          #region 壓縮到只剩報價列

          // For example, with BidPrice[0] 98 and AskPrice[0] 103, the price 100 is hidden and 98
          // and 103 are shown, unless 100 is also tradingPrice. The rule is skipped, and the price
          // shown, when ask_p_min or bid_p_max is not positive.
          if (this.ask_p_min > 0L && this.bid_p_max > 0L)
          {
            if (!(p_long < this.AskPrice[0] && p_long > this.BidPrice[0]) || p_long == this.tradingPrice)
              bShow = true;
          }
          else
            bShow = true;
          #endregion
        }
        else if (compressLevel == 3)
        {
          #region 壓縮到只剩報價框與報價列
          // Level 3 puts the level 1 rule into bShowHBox and the level 2 rule into bShowVBox, each
          // defaulting to shown when its bounds are not positive, and keeps the price only when
          // both allow it.
          bool bShowHBox = false;
          if (this.ask_p_max > 0L && this.ask_p_min > 0L && (this.bid_p_max > 0L && this.bid_p_min > 0L))
          {
            if ((this.ask_p_max >= p_long && this.ask_p_min <= p_long) || (this.bid_p_max >= p_long && this.bid_p_min <= p_long))
            {
              if (b_check_add_no_price)
              {
                if ((this.AskPrice.Contains(p_long) && this.AskPriceVolume.ContainsKey(p_long) && this.AskPriceVolume[p_long] > 0) || (this.BidPrice.Contains(p_long) && this.BidPriceVolume.ContainsKey(p_long) && this.BidPriceVolume[p_long] > 0))
                  bShowHBox = true;
              }
              else
              {
                if ((this.AskPriceVolume.ContainsKey(p_long) && this.AskPriceVolume[p_long] > 0) || (this.BidPriceVolume.ContainsKey(p_long) && this.BidPriceVolume[p_long] > 0))
                  bShowHBox = true;
              }
            }
            else
              bShowHBox = true;
          }
          else
            bShowHBox = true;

          bool bShowVBox = false;
          if (this.ask_p_min > 0L && this.bid_p_max > 0L)
          {
            if (!(p_long < this.AskPrice[0] && p_long > this.BidPrice[0]) || p_long == this.tradingPrice)
              bShowVBox = true;
          }
          else
            bShowVBox = true;


          bShow = bShowHBox && bShowVBox;

          #endregion
        }
        // Checked last, so the traded price stays visible whatever the level decided.
        if (p_long == this.tradingPrice)
          bShow = true;
      }
      catch (System.Exception ex)
      {
        this.commonLogs.Error((object) this, ex);
      }
      return bShow;
    }

    /// <summary>
    /// This is for sell button, buy button, new order and last price's highlight logic
    /// </summary>
    private void UpdateListTradePrice()
    {
      try
      {
        // Needs both a centre and a last trade price. bOnOrder and bUnderOrder are cleared first
        // and rebuilt below from the account's working orders.
        if (this.nCenterPrice == long.MinValue || this.tradingPrice == long.MinValue)
          return;
        this.bOnOrder = false;
        this.bUnderOrder = false;
        long l1 = long.MinValue;
        long l2 = long.MinValue;
        long l3 = long.MinValue;
        long l4 = long.MinValue;
        long l5 = long.MinValue;
        long l6 = long.MinValue;
        long l7 = long.MinValue;
        long l8 = long.MinValue;
        string empty1 = "";
        string empty2 = "";
        int count = this.QuoteDataGridItemsSource.Count<QuoteDataViewModel>();
        // The upper limit (l4) and lower limit (l5) are converted into the same long form as the
        // row prices. They choose how the pinned trade rows are laid out and which highlight
        // colour is used.
        l4 = TCoreAPI.Util.ConvertToTrade(this.Symbol, this.strUpperLimitPrice);
        l5 = TCoreAPI.Util.ConvertToTrade(this.Symbol, this.strLowerLimitPrice);
        int num1 = 0;
        if (this.nGridDataCount % 2 == 0)
          num1 = this.nGridDataCount / 2;
        else
          num1 = (this.nGridDataCount + 1) / 2;
        int num2 = num1 - 1;
        // l2 is the price num2 steps above the centre and l1 the price nGridDataCount - num2 - 2
        // steps below. With 20 rows and centre index 9, both are 9 steps away, which matches rows
        // 0 and 18 when nMergeTick is 1 and no price is hidden.
        l1 = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.nGridDataCount - num2 - 1 - 1);
        l2 = this.GetUpPrice(this.Symbol, this.nCenterPrice, num2 - 1 + 1);
        bool flag1 = false;
        bool flag2 = false;
        if (this.tradingPrice != long.MinValue)
        {
          empty2 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.tradingPrice, true, 0);
          l3 = this.tradingPrice;
          // flag2 means row 1 holds a set price at or below the trade, so the trade sits at or
          // above the top of the ladder. flag1 below means row nGridDataCount - 3 holds a price at
          // or above the trade, so the trade sits at or below the bottom.
          if (QuoteDataGridItemsSource.Count > 1)
          {
            if (this.QuoteDataGridItemsSource[1].PriceLong <= l3 && this.QuoteDataGridItemsSource[1].PriceLong != long.MinValue)
              flag2 = true;
          }
          if (this.nGridDataCount >= 3)
          {
            if (this.QuoteDataGridItemsSource.Count > this.nGridDataCount - 3)
            {
              if (this.QuoteDataGridItemsSource[this.nGridDataCount - 3].PriceLong >= l3)
                flag1 = true;
            }
          }
        }
        Dictionary<string, int> dictionary = (Dictionary<string, int>) null;
        // l8 is one step below the trade and l7 one step above. An order priced beyond these while
        // the trade is at an edge reserves an extra edge row.
        l8 = this.GetDownPrice(this.Symbol, this.tradingPrice, 1);
        l7 = this.GetUpPrice(this.Symbol, this.tradingPrice, 1);
        // These flags record whether the trade has reached the bottom window price l1 or the top
        // window price l2. They gate the order checks below and are reassigned after the edge
        // handling.
        if (l3 <= l1)
          this.bPriceDown = true;
        else
          this.bPriceDown = false;
        if (l3 >= l2)
          this.bPriceUp = true;
        else
          this.bPriceUp = false;

        if (this.mapBuyQty != null && this.SelectedAccount != null)
        {
          // Orders are keyed by "Account,Symbol", and each inner key is a price string. A buy
          // order priced above l7 while at the top sets bOnOrder and recomputes l2 at num2 - 2
          // steps up. One priced below l8 while at the bottom sets bUnderOrder and recomputes l1.
          if (this.mapBuyQty.TryGetValue(this.SelectedAccount.Account + "," + this.Symbol, out dictionary))
          {
            foreach (string str1 in dictionary.Keys.ToList())
            {
              l6 = TCoreAPI.Util.ConvertToTrade(this.Symbol, str1);
              if (l6 > l7 && this.bPriceUp)
              {
                l2 = this.GetUpPrice(this.Symbol, this.nCenterPrice, num2 - 2);
                this.bOnOrder = true;
              }
              if (l6 < l8 && this.bPriceDown)
              {
                l1 = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.nGridDataCount - num2 - 2);
                this.bUnderOrder = true;
              }
            }
          }
        }
        // Sell orders are checked the same way unless both flags are already set.
        if (!this.bUnderOrder || !this.bOnOrder)
        {
          if (this.mapBuyQty != null && this.SelectedAccount != null)
          {
            if (this.mapSellQty.TryGetValue(this.SelectedAccount.Account + "," + this.Symbol, out dictionary))
            {
              foreach (string str1 in dictionary.Keys.ToList())
              {
                l6 = TCoreAPI.Util.ConvertToTrade(this.Symbol, str1);
                if (l6 > l7 && this.bPriceUp)
                {
                  l2 = this.GetUpPrice(this.Symbol, this.nCenterPrice, num2 - 2);
                  this.bOnOrder = true;
                }
                if (l6 < l8 && this.bPriceDown)
                {
                  l1 = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.nGridDataCount - num2 - 2);
                  this.bUnderOrder = true;
                }
              }
            }
          }
        }

        if (this.QuoteDataGridItemsSource.Count == 0)
          return;
        // When the trade is at the bottom edge, the last rows are rewritten with the trade and its
        // neighbours so it stays on screen. num3 = 1 shifts them up a row when bUnderOrder
        // reserves the last row.
        if (flag1)
        {
          int num3 = 0;
          if (this.bUnderOrder)
            num3 = 1;
          // Above the lower limit, with 20 rows and num3 0, rows 19, 18 and 17 get one step below
          // the trade, the trade, and one step above it. At or below the limit, the trade takes
          // row 19, with one and two steps above it in rows 18 and 17.
          if (l3 > l5)
          {
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetDownPrice(this.Symbol, this.tradingPrice, this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > count - 1 - num3 && count - 1 - num3 > 0)
            {
              this.QuoteDataGridItemsSource[count - 1 - num3].Price = empty1;
              this.QuoteDataGridItemsSource[count - 1 - num3].PriceLong = this.GetDownPrice(this.Symbol, this.tradingPrice, this.nMergeTick);
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.tradingPrice, true, 0);
            if (this.QuoteDataGridItemsSource.Count > count - 2 - num3 && count - 2 - num3 > 0)
            {
              this.QuoteDataGridItemsSource[count - 2 - num3].Price = empty1;
              this.QuoteDataGridItemsSource[count - 2 - num3].PriceLong = this.tradingPrice;
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetUpPrice(this.Symbol, this.tradingPrice, this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > count - 3 - num3 && count - 3 - num3 > 0)
            {
              this.QuoteDataGridItemsSource[count - 3 - num3].Price = empty1;
              this.QuoteDataGridItemsSource[count - 3 - num3].PriceLong = this.GetUpPrice(this.Symbol, this.tradingPrice, this.nMergeTick);
            }
          }
          else
          {
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.tradingPrice, true, 0);
            if (this.QuoteDataGridItemsSource.Count > count - 1 && count - 1 > 0)
            {
              this.QuoteDataGridItemsSource[count - 1].Price = empty1;
              this.QuoteDataGridItemsSource[count - 1].PriceLong = this.tradingPrice;
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetUpPrice(this.Symbol, this.tradingPrice, this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > count - 2 && count - 2 > 0)
            {
              this.QuoteDataGridItemsSource[count - 2].Price = empty1;
              this.QuoteDataGridItemsSource[count - 2].PriceLong = this.GetUpPrice(this.Symbol, this.tradingPrice, this.nMergeTick);
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetUpPrice(this.Symbol, this.tradingPrice, 2 * this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > count - 3 && count - 3 > 0)
            {
              this.QuoteDataGridItemsSource[count - 3].Price = empty1;
              this.QuoteDataGridItemsSource[count - 3].PriceLong = this.GetUpPrice(this.Symbol, this.tradingPrice, 2 * this.nMergeTick);
            }
          }
          // The row one step above the trade gets an orange Color_Up while the bottom window price
          // l1 is above the lower limit, and the dark 0x20 grey otherwise.
          if (l1 > l5)
          {
            if (count - 3 - num3 > 0)
            {
              if (this.QuoteDataGridItemsSource.Count > count - 3 - num3)
                this.QuoteDataGridItemsSource[count - 3 - num3].Color_Up = Colors.Orange;
            }
          }
          else
          {
            if (count - 3 - num3 > 0)
            {
              if (this.QuoteDataGridItemsSource.Count > count - 3 - num3)
                this.QuoteDataGridItemsSource[count - 3 - num3].Color_Up = new Color() {R=0x20,G=0x20,B=0x20,A=0xFF };
            }
          }
          // Set whenever the bottom is pinned, whatever the earlier comparison with l1 gave.
          this.bPriceDown = true;
        }
        else
        {
          // When the trade is not at the bottom, Color_Up is reset to dark grey on the row that
          // would carry the highlight. That is count - 4 when an order row is reserved and count -
          // 3 otherwise.
          if (this.bUnderOrder)
          {
            if (count - 4 > 0)
            {
              if (this.QuoteDataGridItemsSource.Count > count - 4)
                this.QuoteDataGridItemsSource[count - 4].Color_Up = new Color() { R = 0x20, G = 0x20, B = 0x20, A = 0xFF };
            }
          }
          else
          {
            if (count - 3 > 0)
            {
              if (this.QuoteDataGridItemsSource.Count > count - 3)
                this.QuoteDataGridItemsSource[count - 3].Color_Up = new Color() { R = 0x20, G = 0x20, B = 0x20, A = 0xFF };
            }
          }
          this.bPriceDown = false;
        }
        // The top edge mirrors the bottom case, starting at row num3. Below the upper limit l4,
        // the rows hold one step above the trade, the trade, and one step below it. At or above
        // the limit, row 0 holds the trade, with one and two steps below it in rows 1 and 2.
        if (flag2)
        {
          int num3 = 0;
          if (this.bOnOrder)
            num3 = 1;
          if (l3 < l4)
          {
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetUpPrice(this.Symbol, this.tradingPrice, this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > num3)
            {
              this.QuoteDataGridItemsSource[num3].Price = empty1;
              this.QuoteDataGridItemsSource[num3].PriceLong = this.GetUpPrice(this.Symbol, this.tradingPrice, this.nMergeTick);
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.tradingPrice, true, 0);
            if (this.QuoteDataGridItemsSource.Count > 1 + num3)
            {
              this.QuoteDataGridItemsSource[1 + num3].Price = empty1;
              this.QuoteDataGridItemsSource[1 + num3].PriceLong = this.tradingPrice;
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetDownPrice(this.Symbol, this.tradingPrice, this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > 2 + num3)
            {
              this.QuoteDataGridItemsSource[2 + num3].Price = empty1;
              this.QuoteDataGridItemsSource[2 + num3].PriceLong = this.GetDownPrice(this.Symbol, this.tradingPrice, this.nMergeTick);
            }
          }
          else
          {
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.tradingPrice, true, 0);
            if (this.QuoteDataGridItemsSource.Count > 0)
            {
              this.QuoteDataGridItemsSource[0].Price = empty1;
              this.QuoteDataGridItemsSource[0].PriceLong = this.tradingPrice;
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetDownPrice(this.Symbol, this.tradingPrice, this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > 2)
            {
              this.QuoteDataGridItemsSource[1].Price = empty1;
              this.QuoteDataGridItemsSource[1].PriceLong = this.GetDownPrice(this.Symbol, this.tradingPrice, this.nMergeTick);
            }
            empty1 = TCoreAPI.Util.ConvertToDisplay2(this.Symbol, this.GetDownPrice(this.Symbol, this.tradingPrice, 2 * this.nMergeTick), true, 0);
            if (this.QuoteDataGridItemsSource.Count > 2)
            {
              this.QuoteDataGridItemsSource[2].Price = empty1;
              this.QuoteDataGridItemsSource[2].PriceLong = this.GetDownPrice(this.Symbol, this.tradingPrice, 2 * this.nMergeTick);
            }
          }
          // Row 2 + num3 gets an orange Color_Down while the top window price l2 is under the
          // upper limit, and dark grey otherwise.
          if (l2 < l4)
          {
            if (this.QuoteDataGridItemsSource.Count > 2 + num3)
              this.QuoteDataGridItemsSource[2 + num3].Color_Down = Colors.Orange;
          }
          else
          {
            if (this.QuoteDataGridItemsSource.Count > 2 + num3)
              this.QuoteDataGridItemsSource[2 + num3].Color_Down = new Color() { R = 0x20, G = 0x20, B = 0x20, A = 0xFF };
          }
          // Set whenever the top is pinned, whatever the earlier comparison with l2 gave.
          this.bPriceUp = true;
        }
        else
        {
          // When the trade is not at the top, Color_Down is reset on row 3 when an order row is
          // reserved, and on row 2 otherwise.
          if (this.bOnOrder)
          {
            if (this.QuoteDataGridItemsSource.Count > 3)
              this.QuoteDataGridItemsSource[3].Color_Down = new Color() { R = 0x20, G = 0x20, B = 0x20, A = 0xFF };
          }
          else
          {
            if (this.QuoteDataGridItemsSource.Count > 2)
              this.QuoteDataGridItemsSource[2].Color_Down = new Color() { R = 0x20, G = 0x20, B = 0x20, A = 0xFF };
          }
          this.bPriceUp = false;
        }
      }
      catch (System.Exception ex)
      {
        this.commonLogs.Error((object) this, ex);
      }
    }

    /// <summary>
    /// This is for center line display logic
    /// </summary>
    private void ShowCenterLine(bool useNewPrice)
    {
      // Rows descend in price. A row turns blue when its price equals last_centerLinePrice, or
      // when that price falls strictly between this row and the next, so the blue row sits just
      // above the gap. For example, with rows 105 and 100 and a centre-line price of 102, the 105
      // row is blue.
      try
      {
        // long.MinValue means not yet set, so the current centerLinePrice is taken as the starting value.
        if (this.last_centerLinePrice == long.MinValue)
          this.last_centerLinePrice = this.centerLinePrice;
        // Stops one row before the end so that index + 1 is always valid; the last row is never
        // recoloured here.
        for (int index = 0; index < this.QuoteDataGridItemsSource.Count - 1; ++index)
        {
          QuoteDataViewModel dataGridItemsSource1 = this.QuoteDataGridItemsSource[index];
          QuoteDataViewModel dataGridItemsSource2 = this.QuoteDataGridItemsSource[index + 1];
          if (dataGridItemsSource1.PriceLong == long.MinValue || this.last_centerLinePrice == long.MinValue)
          {
            dataGridItemsSource1.Color_CenterLine = new Color() { R = 0x20, G = 0x20, B = 0x20, A = 0xFF };
          }
          else
          {
            long priceLong1 = dataGridItemsSource1.PriceLong;
            long priceLong2 = dataGridItemsSource2.PriceLong;
            if (priceLong1 == this.last_centerLinePrice)
            {
              dataGridItemsSource1.Color_CenterLine =Colors.MediumBlue;
            }
            else if (priceLong1 > this.last_centerLinePrice && priceLong2 < this.last_centerLinePrice)
            {
              dataGridItemsSource1.Color_CenterLine = Colors.MediumBlue;
            }
            else
              dataGridItemsSource1.Color_CenterLine = new Color() { R = 0x20, G = 0x20, B = 0x20, A = 0xFF };
          }
        }
      }
      catch (System.Exception ex)
      {
        this.commonLogs.Error((object) this, ex);
      }
    }

    /// <summary>
    /// This is for scroll wheel's event
    /// </summary>
    private void myDataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      try
      {
        // The selection is cleared on every wheel turn, even when the guard below returns early.
        this.myDataGrid.SelectedIndex = -1;
        if (!(this.Symbol != "") || this.TradeAPI == null || this.nCenterPrice == long.MinValue)
          return;
        // Any open change-order window is closed before the rows are repriced.
        if (this.changeOrderWin!=null)
          this.changeOrderWin.Close();
        // A negative Delta moves the ladder down and a positive one moves it up. Marking the event
        // handled keeps the DataGrid from scrolling as well. ResetDatagrid returns true whenever
        // its guard passes, including after a logged error.
        if (this.ResetDatagrid(e.Delta))
          e.Handled = true;
      }
      catch (System.Exception ex)
      {
        this.commonLogs.Error((object) this, ex);
      }
    }

    /// <summary>
    /// This is to reset the data grid (using scroll wheel or drag the head of the center line)
    /// </summary>
    private bool ResetDatagrid(int nCount = 0)
    {
      // Moves nCenterPrice by WheelScrollLine * nMergeTick in the direction of nCount's sign, or
      // keeps it when nCount is zero. It then keeps stepping past prices that the compress level
      // would hide, rebuilds the rows, and runs the refresh calls at the end.
      try
      {
       
        // Returns false, leaving the wheel event unhandled, when there is no symbol, no TradeAPI
        // or no centre yet.
        if (!(this.Symbol != "") || this.TradeAPI == null || this.nCenterPrice == long.MinValue)
          return false;
        decimal num1 = this.ticksize;
        decimal num2 = decimal.MaxValue;
        int num3 = 0;
        // num4 is ticksize multiplied into the long price form, for example 2500000000 for a
        // ticksize of 0.25. It is the floor the centre is clamped to after moving down, and num5
        // is the ceiling after moving up.
        long num4 = (long) (this.ticksize * new decimal(10000000000L));
        long num5 = long.MaxValue;
        if (this.nGridDataCount % 2 == 0)
          num3 = this.nGridDataCount / 2;
        else
          num3 = (this.nGridDataCount + 1) / 2;
       
        --num3;
        this.GetBidAskMaxMinPrice();
        // The centre is scaled back to decimal for comparison with ticksize, so a downward move is
        // refused once the centre is at or below one tick.
        decimal d = Convert.ToDecimal(this.nCenterPrice) / new decimal(10000000000L);
        if (nCount < 0)
        {
          if (d > num1 || num1 == new decimal(long.MinValue))
          {
            this.nCenterPrice = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
            bool flag = true;
            // flag plays the role of b_check_add_no_price in CheckCompressLevel. It is false when
            // index 1 of both AskPrice and BidPrice is 0 or negative, so that volume alone
            // decides.
            if ((this.AskPrice[1] == 0L || this.AskPrice[1] < 0L) && (this.BidPrice[1] == 0L || this.BidPrice[1] < 0L))
              flag = false;
            // Each level repeats its CheckCompressLevel rule on the centre itself and keeps
            // stepping down while the centre would be hidden, so one notch can cross a whole run
            // of hidden prices. For example, at level 2 with bid 98 and ask 103, a notch from 102
            // gives 101, then 100 and 99, and stops at 98 unless it meets tradingPrice first.
            if (this.compressLevel == 1)
            {
              #region 壓縮到只剩報價框
              if (this.ask_p_max > 0L && this.ask_p_min > 0L && (this.bid_p_max > 0L && this.bid_p_min > 0L))
              {
                // Stops at the first price with volume, at the first price outside both ranges, or
                // when GetDownPrice yields long.MinValue.
                while (this.nCenterPrice != long.MinValue)
                {
                  if ((this.ask_p_max >= this.nCenterPrice && this.ask_p_min <= this.nCenterPrice) || (this.bid_p_max >= this.nCenterPrice && this.bid_p_min <= this.nCenterPrice))
                  {
                    
                    if (flag)
                    {
                      if ((this.AskPrice.Contains(this.nCenterPrice) && this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPrice.Contains(this.nCenterPrice) && this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      this.nCenterPrice = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                    else
                    {
                      if ((this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      this.nCenterPrice = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                  }
                  else
                    break;
                }
              }
              #endregion
            }
            else if (this.compressLevel == 2)
            {
              #region 壓縮到只剩報價列
              if (this.ask_p_min > 0L && this.bid_p_max > 0L)
              {
                while (this.nCenterPrice != long.MinValue && (this.nCenterPrice < this.AskPrice[0] && this.nCenterPrice > this.BidPrice[0]) && this.nCenterPrice != this.tradingPrice)
                  this.nCenterPrice = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
              }
              #endregion
            }
            else if (this.compressLevel == 3)
            {
              #region 壓縮到只剩報價框與報價列
              if (this.ask_p_max > 0L && this.ask_p_min > 0L && 
                (this.bid_p_max > 0L && this.bid_p_min > 0L))
              {
                while (this.nCenterPrice != long.MinValue)
                {
                  if ((this.ask_p_max >= this.nCenterPrice && this.ask_p_min <= this.nCenterPrice) || (this.bid_p_max >= this.nCenterPrice && this.bid_p_min <= this.nCenterPrice))
                  {
                    if (flag)
                    {
                      if ((this.AskPrice.Contains(this.nCenterPrice) && this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPrice.Contains(this.nCenterPrice) && this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      this.nCenterPrice = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                    else
                    {
                      if ((this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      this.nCenterPrice = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                  }
                  else
                    break;
                }
              }
              // Level 3 runs the range loop and then the spread loop in sequence. The second loop
              // can therefore leave the centre on a price the first loop would have passed over.
              if (this.ask_p_min > 0L && this.bid_p_max > 0L)
              {
                while (this.nCenterPrice != long.MinValue && (this.nCenterPrice < this.AskPrice[0] && this.nCenterPrice > this.BidPrice[0]) && this.nCenterPrice != this.tradingPrice)
                  this.nCenterPrice = this.GetDownPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);

              }
              #endregion
            }
            if (num4 >= 0L && this.nCenterPrice < num4)
              this.nCenterPrice = num4;
            // Rows are rebuilt only when the centre moved. When the centre is already at or below
            // one tick, only the refresh calls below run.
            this.UpdateListPriceUnit(this.nCenterPrice, this.Symbol);
          }
        }
        else if (nCount > 0)
        {
          // Upward moves mirror the downward ones, bounded by num2 instead of ticksize.
          if (d < num2 || num2 == new decimal(long.MinValue))
          {
            this.nCenterPrice = this.GetUpPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
            bool flag = true;
            if ((this.AskPrice[1] == 0L || this.AskPrice[1] < 0L) && (this.BidPrice[1] == 0L || this.BidPrice[1] < 0L))
              flag = false;
            if (this.compressLevel == 1)
            {
              #region 壓縮到只剩報價框
              if (this.ask_p_max > 0L && this.ask_p_min > 0L && (this.bid_p_max > 0L && this.bid_p_min > 0L))
              {
                int count = 0;
                while (this.nCenterPrice != long.MinValue)
                {
                  // Every upward skip loop gives up after 100 iterations, so a very long run of
                  // hidden prices leaves the centre on a hidden price.
                  if (++count > 100)
                    break;
                  if (flag)
                  {
                    if ((this.ask_p_max >= this.nCenterPrice && this.ask_p_min <= this.nCenterPrice) || (this.bid_p_max >= this.nCenterPrice && this.bid_p_min <= this.nCenterPrice))
                    {
                      if ((this.AskPrice.Contains(this.nCenterPrice) && this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPrice.Contains(this.nCenterPrice) && this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      this.nCenterPrice = this.GetUpPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                    else
                      break;
                  }
                  else
                  {
                    if ((this.ask_p_max >= this.nCenterPrice && this.ask_p_min <= this.nCenterPrice) || (this.bid_p_max >= this.nCenterPrice && this.bid_p_min <= this.nCenterPrice))
                    {
                      if ((this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      else
                        this.nCenterPrice = this.GetUpPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                    else
                      break;
                  }
                }
              }
              #endregion
            }
            else if (this.compressLevel == 2)
            {
              #region 壓縮到只剩報價列
              if (this.ask_p_min > 0L && this.bid_p_max > 0L)
              {
                int count = 0;
                while (this.nCenterPrice != long.MinValue)
                {
                  if (++count > 100)
                    break;
                  if (!(this.nCenterPrice < this.AskPrice[0] && this.nCenterPrice > this.BidPrice[0]) || this.nCenterPrice == this.tradingPrice)
                    break;
                  this.nCenterPrice = this.GetUpPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                }
              }
              #endregion
            }
            else if (this.compressLevel == 3)
            {
              #region 壓縮到只剩報價框與報價列
              if (this.ask_p_max > 0L && this.ask_p_min > 0L && (this.bid_p_max > 0L && this.bid_p_min > 0L))
              {
                int count = 0;
                while (this.nCenterPrice != long.MinValue)
                {
                  if (++count > 100)
                    break;
                  if (flag)
                  {
                    if ((this.ask_p_max >= this.nCenterPrice && this.ask_p_min <= this.nCenterPrice) || (this.bid_p_max >= this.nCenterPrice && this.bid_p_min <= this.nCenterPrice))
                    {
                      if ((this.AskPrice.Contains(this.nCenterPrice) && this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPrice.Contains(this.nCenterPrice) && this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      this.nCenterPrice = this.GetUpPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                    else
                      break;
                  }
                  else
                  {
                    if ((this.ask_p_max >= this.nCenterPrice && this.ask_p_min <= this.nCenterPrice) || (this.bid_p_max >= this.nCenterPrice && this.bid_p_min <= this.nCenterPrice))
                    {
                      if ((this.AskPriceVolume.ContainsKey(this.nCenterPrice) && this.AskPriceVolume[this.nCenterPrice] > 0) || (this.BidPriceVolume.ContainsKey(this.nCenterPrice) && this.BidPriceVolume[this.nCenterPrice] > 0))
                        break;
                      this.nCenterPrice = this.GetUpPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                    }
                    else
                      break;
                  }
                }
              }
              if (this.ask_p_min > 0L && this.bid_p_max > 0L)
              {
                int count = 0;
                while (this.nCenterPrice != long.MinValue)
                {
                  if (++count > 100)
                    break;
                  if (!(this.nCenterPrice < this.AskPrice[0] && this.nCenterPrice > this.BidPrice[0]) || this.nCenterPrice == this.tradingPrice)
                    break;
                  this.nCenterPrice = this.GetUpPrice(this.Symbol, this.nCenterPrice, this.WheelScrollLine * this.nMergeTick);
                }
              }
              #endregion
            }
            // Clamped to num5 from above before the rows are rebuilt.
            if (num5 >= 0L && this.nCenterPrice > num5)
              this.nCenterPrice = num5;
            this.UpdateListPriceUnit(this.nCenterPrice, this.Symbol);
          }
        }
        else
          this.UpdateListPriceUnit(this.nCenterPrice, this.Symbol);
        // These refreshes run on every call that passes the guard, whether or not the centre
        // moved, and always after any price rebuild.
        this.UpdateListQty();
        this.UpdateBidAskList(this.Symbol, this.AskPriceVolume, this.BidPriceVolume);
        this.UpdateGreeks();
        this.UpdateListColor(false);
        this.UpdateBidAskGrid();
        return true;
      }
      catch (System.Exception ex)
      {
        // An error is logged and the method still reports true, so the wheel event is consumed.
        this.commonLogs.Error((object) this, ex);
      }
      return true;
    }
  }
}
