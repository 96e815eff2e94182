/*
 * Checks the Sales reports against the rows of the server that ReportTest starts, mostly through
 * Lines, which joins each row's values with '|' in column order and sorts the results, so expected
 * arrays are in sorted order rather than query order. Date ranges cover December 2026 as yyyyMMdd
 * integers, while the till reports take the till code M1 with 2026 and 1.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace DAL.Reports.Tests
{
    public class SalesTests : ReportTest
    {
        [Fact]
        public void UserReportSumsOneUsersSalesOnOneDayOrOverARange()
        {
            Sales sales = new Sales();

            // Only user 2's single row falls on 20261211; over the range, user 1 has two item
            // rows.
            Assert.Equal(new[] { "A1|Apple|1|10" }, Lines(sales.getUserReport(2, 20261211)));
            // User 1's return (operation 4) is left out.
            Assert.Equal(new[] { "A1|Apple|2|10", "B2|Bread|1|20" }, Lines(sales.getUserReport(1, 20261201, 20261231)));
        }

        [Fact]
        public void MCReportShowsSoldAndReturnedQuantitiesAtTheNetPrice()
        {
            Sales sales = new Sales();

            // Each entry holds the item code, both names and three numbers, in the report's column
            // order.
            Assert.Equal(new[] { "A1|Apple|Apple EN|9|3|1", "B2|Bread|Bread EN|20|1|0" }, Lines(sales.getMCReport("M1", 2026, 1)));
            // A null till number matches no row.
            Assert.Empty(sales.getMCReport(null, 2026, 1).Rows);
        }

        [Fact]
        public void MCSummaryReportTotalsSalesAndReturnsPerUser()
        {
            Assert.Equal(new[] { "Ali|38|9", "Sara|9|0" }, Lines(new Sales().getMCSummaryReport("M1", 2026, 1)));
        }

        [Fact]
        public void SummaryReportTotalsSalesAndReturnsWithVat()
        {
            Assert.Equal(new[] { "53.75|10.25" }, Lines(new Sales().getSummaryReport(20261201, 20261231)));
        }

        [Fact]
        public void NotesReportTotalsOneOperationForAllBooksOrOne()
        {
            Sales sales = new Sales();

            Assert.Equal(47m, D(sales.getNotesReport(3, 20261201, 20261231).Rows[0]["Total"]));
            // The overload with the extra 2 limits the total to one book, which gives 9 of the 47
            // that all books give together.
            Assert.Equal(9m, D(sales.getNotesReport(3, 2, 20261201, 20261231).Rows[0]["Total"]));
        }

        [Fact]
        public void MCMoneyReportCountsReturnsAsNegativeCash()
        {
            // Each user's row holds two amounts, and Sara's second amount is 0.
            Assert.Equal(new[] { "Ali|21|13.5", "Sara|10.25|0" }, Lines(new Sales().getMCMoneyReport("M1", 2026, 1)));
        }

        [Fact]
        public void ItemsReportOfACompany()
        {
            Assert.Equal(new[] { "A1|Apple|3|27", "B2|Bread|1|20" }, Lines(new Sales().getItemsReport(20261201, 20261231, 1)));
        }

        [Fact]
        public void ItemsReportOfACompanysGroup()
        {
            Assert.Equal(new[] { "B2|Bread|1|20" }, Lines(new Sales().getItemsReport(20261201, 20261231, 2, 1)));
        }

        [Fact]
        public void SupplierItemsReportKeepsItemsOfThePurchaseInvoice()
        {
            Sales sales = new Sales();

            // The last argument picks the purchase invoice: 500 keeps only Apple.
            Assert.Equal(new[] { "A1|Apple|3|27" }, Lines(sales.getItemsReport(20261201, 20261231, 2026, 1, 1, 1, 500)));
            // Invoice 501 matches nothing, so the report returns an empty table rather than
            // throwing.
            Assert.Empty(sales.getItemsReport(20261201, 20261231, 2026, 1, 1, 1, 501).Rows);
        }

        [Fact]
        public void ItemsSalesReportKeepsOnlyIntegerOperationIds()
        {
            Sales sales = new Sales();

            // Of "3, x,4" only 3 and 4 are used, so the rows are the Sales and Sales Return lines,
            // with x dropped.
            Assert.Equal(new[] { "Sales Return|A1|Apple|kg|1|10|6|4", "Sales|A1|Apple|kg|3|10|6|3", "Sales|B2|Bread|pc|1|20|12|3" },
                Lines(sales.getItemsSalesReport(20261201, 20261231, "3, x,4")));
            // With no integer left the IN list is empty and the server rejects the query.
            Assert.Throws<SqlException>(() => sales.getItemsSalesReport(20261201, 20261231, "x"));
        }
    }
}
