/*
 * Runs sales report queries and stored procedures and returns each result as a DataTable without
 * changing it. Most queries read QTransactionReport or TransactionsTable, either for a range of
 * integer dates or for a machine number, year and shift day. Several of them pair operation 3 rows
 * with operation 4 rows in a UNION ALL, where each half fills the other half's column with 0. They
 * then group the union, so each key gets one row carrying both columns. The getItemsReport
 * overloads instead pass their filters to named procedures.
 */
using DALHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DAL.Reports
{
    public class Sales
    {
        cSQLHelper helper = new cSQLHelper(cSingletone.db);
        /// <summary>
        /// Groups one user's operation 3 lines on one date by item code, description and price, so
        /// an item sold at two prices gives two rows. The summed quantity column has no alias.
        /// </summary>
        public DataTable getUserReport(int UserID,int issdat)
        {
            string qry = string.Format(@"select Item_Code,ItemDescription,sum(Item_qty),Item_Price from QTransactionReport where User_ID = {0} and Transaction_Dates = {1} and Operation_ID = 3 group by Item_Code,ItemDescription,Item_Price ",UserID,issdat);
            return helper.executeQuery(qry);
        }

        /// <summary>
        /// Same as above, over an inclusive date range.
        /// </summary>
        public DataTable getUserReport(int UserID,int FDate,int TDate)
        {
            string qry = string.Format(@"select Item_Code,ItemDescription,sum(Item_qty),Item_Price from QTransactionReport where User_ID = {0} and (Transaction_Dates between  {1} and {2}) and Operation_ID = 3 group by Item_Code,ItemDescription,Item_Price ", UserID, FDate,TDate);
            return helper.executeQuery(qry);

        }

        public DataTable getMCReport(string MCNO, int ISSYEAR,int shiftDAY)
        {
            // Prices here are net of discount. Example: an item sold 5 times and returned 2 times
            // at the same net price comes out as one row with SQty 5 and RQty 2; at different net
            // prices it would come out as two rows.
            string qry = string.Format(@"select Item_Code,ItemDescription,ItemDescription_En,Item_Price ,sum(SQty) As SQty,sum(RQty) as RQty from (select Item_Code,ItemDescription,ItemDescription_En,sum(Item_qty) as SQty,0 as RQty,(Item_Price-Item_Discount) As Item_Price from QTransactionReport where ISSYEAR = {0} and  MCNO = @MCNO and shiftDAY = {1} and Operation_ID = 3 group by Item_Code,ItemDescription,ItemDescription_En,Item_Price,Item_Discount union all select Item_Code,ItemDescription,ItemDescription_En,0 as SQty,sum(Item_qty) as RQty,(Item_Price-Item_Discount) As Item_Price from QTransactionReport where ISSYEAR = {2} and  MCNO = @MCNO and shiftDAY = {3} and Operation_ID = 4 group by Item_Code,ItemDescription,ItemDescription_En,Item_Price,Item_Discount) As NT group by Item_Code,ItemDescription,ItemDescription_En,Item_Price", ISSYEAR, shiftDAY, ISSYEAR, shiftDAY);
            List<SqlParameter> pars = new List<SqlParameter>();
            // A null MCNO is sent as DBNull, which matches no row under "=".
            pars.Add(new SqlParameter("@MCNO", (object)MCNO ?? DBNull.Value));
            return helper.executeQuery(qry, pars);
        }

        /// <summary>
        /// Totals per Full_Name of quantity times net price for the machine and shift. The returns
        /// half is rounded inside the union, and the outer sum is rounded again to 2 places.
        /// </summary>
        public DataTable getMCSummaryReport(string MCNO,int issyear,int shiftDAY)
        {
            string qry = string.Format(@"select Full_Name,round(sum(Stotal),2) as STotal,round(sum(RTotal),2) as RTotal from (select Full_Name,sum(Item_qty * (Item_Price - Item_Discount)) as STotal, 0 As RTotal from QTransactionReport where issyear = {0} and   MCNO = @MCNO and shiftDAY = {1} and Operation_ID = 3 group by Full_Name union all select Full_Name,0 as STotal, round(sum(Item_qty * (Item_Price - Item_Discount)),2) As RTotal from QTransactionReport where ISSYEAR = {2} and  MCNO = @MCNO and shiftDAY = {3} and Operation_ID = 4 group by Full_Name) as NewT group by Full_Name", issyear, shiftDAY, issyear, shiftDAY);
            List<SqlParameter> pars = new List<SqlParameter>();
            pars.Add(new SqlParameter("@MCNO", (object)MCNO ?? DBNull.Value));
            return helper.executeQuery(qry, pars);
        }

        /// <summary>
        /// Grand totals of amount plus VATLIN for sales (operation 3) and returns (operation 4) in
        /// the range. The outer SUM yields one row even when the range is empty, and its values are
        /// then 0, as each half of the union still gives one row with a 0 in the other's column.
        /// </summary>
        public DataTable getSummaryReport(int FDate,int TDate)
        {
            // The same range is passed twice: as {0},{1} for the first half and as {2},{3} for the
            // second.
            string qry = string.Format(@"select sum(STotal)As STotal, sum(RTotal) As RTotal from(select sum(Transaction_Amount + VATLIN) As STotal, 0 as RTotal from TransactionsTable where Operation_ID = 3 and  Transaction_Dates between {0} and {1} union all select 0 as STotal, sum(Transaction_Amount + VATLIN) As RTotal from TransactionsTable where Operation_ID = 4 and  Transaction_Dates between {2} and {3})  As NET", FDate, TDate, FDate, TDate);
            return helper.executeQuery(qry);
        }

        /// <summary>
        /// Sums Transaction_Amount for one operation and one book over the range. The result is one
        /// row, with a null Total when nothing matches.
        /// </summary>
        public DataTable getNotesReport( int MOVMNT, int book, int FDate, int TDate)
        {
            string qry = string.Format(@"select sum(Transaction_Amount) As Total from TransactionsTable where operation_ID = {0} and book_id =  {1} and Transaction_Dates between {2} and {3} ", MOVMNT, book,FDate,TDate);
            return helper.executeQuery(qry);
        }

        /// <summary>
        /// Same sum, without the book filter.
        /// </summary>
        public DataTable getNotesReport(int MOVMNT, int FDate, int TDate)
        {
            string qry = string.Format(@"select sum(Transaction_Amount) As Total from TransactionsTable where operation_ID = {0} and  Transaction_Dates between {1} and {2} ", MOVMNT, FDate, TDate);
            return helper.executeQuery(qry);
        }

        public DataTable getMCMoneyReport(string MCNO, int issyear,int shiftDAY)
        {
            // In the operation 4 half, the cash figure is the negated Transaction_Amount rather
            // than Cash_Amount, so the outer sum nets it against sales cash. Card_Amount is added
            // with its sign unchanged in both halves.
            string qry = string.Format(@"select Full_Name,SUM(Cash) As Cash,sum(Card) as Card from (select Full_Name,Sum(Cash_Amount) as Cash,sum(Card_Amount) as Card from TransactionsTable t,UsersTable u where u.id = t.User_ID and ISSYEAR = {0} and MCNO =  @MCNO and shiftDAY =  {1} and Operation_ID = 3  group by Full_Name union all select Full_Name,Sum(Transaction_Amount) * -1 as Cash,sum(Card_Amount) as Card from TransactionsTable t,UsersTable u where u.id = t.User_ID and ISSYEAR = {2} and MCNO =  @MCNO and shiftDAY =  {3} and Operation_ID = 4  group by Full_Name) as Ne group by Full_Name", issyear, shiftDAY, issyear, shiftDAY);
            List<SqlParameter> pars = new List<SqlParameter>();
            pars.Add(new SqlParameter("@MCNO", (object)MCNO ?? DBNull.Value));
            return helper.executeQuery(qry, pars);
        }
        public DataTable getItemsReport(int FDate, int TDate,int Compony_ID)
        {
            List<SqlParameter> pars = new List<SqlParameter>();
            pars.Add(new SqlParameter("@FromDate", FDate));
            pars.Add(new SqlParameter("@ToDate", TDate));
            pars.Add(new SqlParameter("@CompanyNo", Compony_ID));
            // The parameter names differ between the overloads (@FromDate and @CompanyNo here,
            // @FDate and @CompanyID below), and each set must match its own procedure's names.
            return helper.executeReportProcedure("sp_POS_ItemSales", pars);
        }

        public DataTable getItemsReport(int FDate, int TDate,int GroupID, int Compony_ID)
        {
            List<SqlParameter> pars = new List<SqlParameter>();
            pars.Add(new SqlParameter("@FDate", FDate));
            pars.Add(new SqlParameter("@TDate", TDate));
            pars.Add(new SqlParameter("@CompanyID", Compony_ID));
            pars.Add(new SqlParameter("@GroupID", GroupID));
            return helper.executeReportProcedure("sp_SalesSummaryByItem", pars);
        }
        /// <summary>
        /// Passes every filter to the procedure as given, including GroupID and PurchaseInvNo; how
        /// a value such as 0 is read is up to the procedure.
        /// </summary>
        public DataTable getItemsReport(int FDate, int TDate, int ISSYEAR, int SupplierID, int GroupID, int Compony_ID, int PurchaseInvNo)
        {
            List<SqlParameter> pars = new List<SqlParameter>();
            pars.Add(new SqlParameter("@FDate", FDate));
            pars.Add(new SqlParameter("@TDate", TDate));
            pars.Add(new SqlParameter("@CompanyID", Compony_ID));
            pars.Add(new SqlParameter("@SupplierID", SupplierID));
            pars.Add(new SqlParameter("@Year", ISSYEAR));
            pars.Add(new SqlParameter("@GroupID", GroupID));
            pars.Add(new SqlParameter("@PurchaseInvNo", PurchaseInvNo));
            return helper.executeReportProcedure("sp_SupplierSalesReport", pars);
        }

        public DataTable getItemsSalesReport(int FDate, int TDate, string MOVMNT)
        {
            // Keeps only the trimmed comma-separated tokens that parse as integers, so "3, 4,x"
            // becomes "3,4". A null MOVMNT is treated as an empty string.
            string ids = string.Join(",", (MOVMNT ?? "").Split(',').Select(s => s.Trim()).Where(s => { int n; return int.TryParse(s, out n); }));
            // Rows are grouped by item, unit, price, cost and operation, so one item can appear
            // once for each operation and price pair.
            string qry = string.Format(@"SELECT    o.Operation_Ar_Name,Item_Code, ITMNAME, UNTNAME, SUM(Item_qty) AS Qty, Item_Price, Item_Cost,d.Operation_ID FROM TransactionsDetailsTable d,OperationsTable o where d.Operation_ID= o.Operation_ID and  d.Operation_ID in ({0}) and issdat between {1} and {2}  GROUP BY Item_Code, ITMNAME, UNTNAME, Item_Price, Item_Cost,d.Operation_ID,o.Operation_Ar_Name", ids,FDate,TDate);
            return helper.executeQuery(qry);

        }
    }
}
