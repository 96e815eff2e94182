/*
 * Checks the reservation, salesman, stock, daily summary and TAX1 reports against the rows of the
 * server that ReportTest starts. Tables are compared through Lines or single cells, and anonymous
 * rows through P, mostly as joined strings sorted so that row order does not matter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace DAL.Reports.Tests
{
    public class ReportsTests : ReportTest
    {
        [Fact]
        public void ReservationsSumTheEarnestOfOneStatus()
        {
            Reservations reservations = new Reservations();

            // One date gives 25.5; the range from the 10th to the 11th gives 75.5, which holds the
            // 25.5 of the 11th plus 50 from the 10th.
            Assert.Equal(25.5m, D(reservations.getReport(1, new DateTime(2026, 12, 11)).Rows[0][0]));
            Assert.Equal(75.5m, D(reservations.getReport(1, new DateTime(2026, 12, 10), new DateTime(2026, 12, 11)).Rows[0][0]));
            // No match: SUM over no rows is NULL.
            Assert.Equal(DBNull.Value, reservations.getReport(3, new DateTime(2026, 12, 11)).Rows[0][0]);
        }

        [Fact]
        public void SalesmanTotalsPerOperationIncludeTax1()
        {
            // Lines sorts the rows joined by '|', so each expected entry reads operation number,
            // operation name and total.
            Assert.Equal(new[] { "3|Sales|44.5", "4|Sales Return|10.75", "7|Cash Sales|27.5" }, Lines(new Salesman().getUserReport(20261201, 20261231, 7)));
        }

        [Fact]
        public void SalesmanTotalOfOneOperation()
        {
            Assert.Equal(43.5m, D(new Salesman().getTransactionReport(3, 20261201, 20261231, 7).Rows[0]["Total"]));
        }

        [Fact]
        public void SalesmanTransactionsListShowsAccountNames()
        {
            DataRow line = Assert.Single(new Salesman().getTransactionsList(3, 20261201, 20261231, 7).Rows.Cast<DataRow>());
            // The values are compared as objects, so the transaction number must come back as a
            // long; the total goes through D so that its numeric type does not matter.
            Assert.Equal(new object[] { 10L, "Cash", "Customer", 43.5m }, new[] { line["Transaction_No"], line["Dt_Ac_Name"], line["Cr_Ac_Name"], D(line["Total"]) });
        }

        [Fact]
        public void StockCalDatesAreNewestFirst()
        {
            List<object> dates = new StockReports().ListStockCalDate();

            Assert.Equal(new[] { "2026-11-30", "2026-10-31" }, dates.Select(d => P(d, "DateOnly")));
            // The expected int is compared with the boxed value, so DateInt must come back as an
            // int, not a long.
            Assert.Equal(20261130, P(dates[0], "DateInt"));
        }

        [Fact]
        public void CalStockValuesAtLastCostOrBaseCost()
        {
            StockReports stock = new StockReports();

            // With 'l', A1 gives -2 × 4 = -8 and B2 gives 4 × 11 = 44; with 'B' the totals -6 and
            // 40 imply prices of 3 and 10 for the same quantities.
            Assert.Equal(new[] { "A1:-2:4:-8", "B2:4:11:44" }, stock.getCalStock(20261130, 'l').Select(r => P(r, "ITEMCODE") + ":" + P(r, "Qty") + ":" + P(r, "pric") + ":" + P(r, "TotalCost")).OrderBy(s => s));
            Assert.Equal(new[] { "A1:-6", "B2:40" }, stock.getCalStock(20261130, 'B').Select(r => P(r, "ITEMCODE") + ":" + P(r, "TotalCost")).OrderBy(s => s));
        }

        [Fact]
        public void DayTransactionsSummaryLeavesOutOtherOperations()
        {
            // Operation 20 on the same day is not in the summary's set.
            object row = Assert.Single(new SummaryReports().getDayTransactionsSummary(20261212));
            Assert.Equal("Cash Sales", P(row, "MOVMNT"));
            Assert.Equal(27.5m, P(row, "Total"));
        }

        [Fact]
        public void TAX1NegatesMinusVatOperations()
        {
            List<object> rows = new TAX1().getReport("3, x,4", 20261201, 20261231);

            // Invoice 12, the sales return, comes back with both its amount and its tax negated,
            // -9 and -0.5.
            Assert.Equal(new[] { "10:38:1", "11:9:0.5", "12:-9:-0.5" }, rows.Select(r => P(r, "Transaction_No") + ":" + P(r, "Transaction_Amount") + ":" + P(r, "TAX1AMT")).OrderBy(s => s));
        }
    }
}
