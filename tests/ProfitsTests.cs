/*
 * Checks the Profits reports for December 2026, with dates as yyyyMMdd integers, against the rows
 * of the server that ReportTest starts. Each report returns anonymous objects, so the tests read
 * properties by name through P and compare them with fixed values.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DAL.Reports.Tests
{
    public class ProfitsTests : ReportTest
    {
        [Fact]
        public void SalesProfitListsTheSupplierSalesLinesAndNegatesReturns()
        {
            List<object> rows = new Profits().getSalesProfit(1, 20261201, 20261231);

            // Supplier 1's items in operations 3, 4 and 7; its purchase lines (operation 1) are left out.
            Assert.Equal(new long[] { 10, 11, 12, 13 }, rows.Select(r => (long)P(r, "INVNO")).OrderBy(n => n));
            // The expected prices carry the m suffix because Assert.Equal compares the boxed
            // values as objects, and a long or double 10 would not equal a decimal.
            object sale = rows.Single(r => (long)P(r, "INVNO") == 10);
            Assert.Equal(10m, P(sale, "SPRIC"));
            Assert.Equal(6m, P(sale, "CPRIC"));
            Assert.Equal(2m, P(sale, "Item_qty"));
            object ret = rows.Single(r => (long)P(r, "INVNO") == 12);
            Assert.Equal("Sales Return", P(ret, "MOVMNT"));
            Assert.Equal(-9m, P(ret, "SPRIC"));
            Assert.Equal(-6m, P(ret, "CPRIC"));
        }

        [Fact]
        public void ItemSalesProfitIsOrderedByDate()
        {
            List<object> rows = new Profits().getItemSalesProfit(1, 20261201, 20261231);

            // Dates are checked in the returned order, since order is what the test is about;
            // prices are sorted, because the two lines dated 20261211 may come back either way.
            Assert.Equal(new long[] { 20261210, 20261211, 20261211 }, rows.Select(r => (long)P(r, "ISSDAT")));
            Assert.Equal(new[] { -9m, 10m, 10m }, rows.Select(r => (decimal)P(r, "SPRIC")).OrderBy(n => n));
        }

        [Fact]
        public void TransactionsSummaryProfitIsTotalLessDiscountAndCostPerOperation()
        {
            List<object> rows = new Profits().getTransactionsSummaryProfit(20261201, 20261231);

            Assert.Equal(new long[] { 3, 4, 7, 20 }, rows.Select(r => (long)P(r, "movmnt")).OrderBy(n => n));
            object sales = rows.Single(r => (long)P(r, "movmnt") == 3);
            // D turns each value into a decimal first, so the check holds whatever numeric type
            // comes back: a total of 50, less a discount of 3 and a cost of 30, gives the profit
            // 17.
            Assert.Equal(new[] { 50m, 3m, 30m, 17m }, new[] { "Total", "Discount", "Cost", "Profit" }.Select(c => D(P(sales, c))));
            // A '-' box operation reports its profit negated.
            Assert.Equal(-3m, P(rows.Single(r => (long)P(r, "movmnt") == 4), "Profit"));
        }

        [Fact]
        public void InvoiceProfitIsPerInvoiceForAllSalesmenOrOne()
        {
            Profits profits = new Profits();

            List<object> all = profits.ListInvoiceProfit(3, 20261201, 20261231);
            // Sorting as strings puts "10:14" before "11:3", so the order of the returned rows
            // does not matter.
            Assert.Equal(new[] { "10:14", "11:3" }, all.Select(r => P(r, "INVNO") + ":" + P(r, "Profit")).OrderBy(s => s));
            // The extra argument 8 narrows the list to one salesman, which leaves only invoice 11
            // of the two.
            object one = Assert.Single(profits.ListInvoiceProfit(3, 20261201, 20261231, 8));
            Assert.Equal(11L, P(one, "INVNO"));
            // A null cost counts as 0, so the whole price is profit.
            object service = Assert.Single(profits.ListInvoiceProfit(20, 20261201, 20261231));
            Assert.Equal(50m, P(service, "Profit"));
        }
    }
}
