using FlashOrderBox.DataModels;
using Puzzle.Predefine.Domains.Services.Order;
using Xunit;

namespace FlashOrderBox.Tests
{
    public class AccountDataTests
    {
        // A sub-account row with multiplier (or own quantity) 3, for a widget quantity of 2.
        [Theory]
        [InlineData(GrpAcctOrdTypeType.SingleMultiplier, 6)]
        [InlineData(GrpAcctOrdTypeType.MultipleMultiplier, 3)]
        [InlineData(GrpAcctOrdTypeType.SameQty, 2)]
        public void CalcOrderQtyByGroupOrderType(GrpAcctOrdTypeType grpAcctOrdType, int expected)
        {
            AccountData row = new AccountData("B1", "A1", "F", 3, grpAcctOrdType);
            Assert.Equal(expected, row.CalcOrderQty(2));
        }
    }
}
