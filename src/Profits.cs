/*
 * Builds profit reports from transaction detail and header rows for a range of integer dates. Each
 * method formats its filters into a query and runs it through the shared helper. It then turns
 * each row into an anonymous object whose price, cost or profit is signed by an operation flag, so
 * a caller that sums the list gets a net figure. getSalesProfit and getItemSalesProfit return
 * line-level rows. getTransactionsSummaryProfit groups by operation, and the two ListInvoiceProfit
 * overloads group by invoice number.
 */
using DALHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
namespace DAL.Reports
{
    public class Profits
    {
        /// <summary>
        /// Each Profits instance creates this from cSingletone.db when it is built, and every query
        /// in this class goes through it.
        /// </summary>
        cSQLHelper helper = new cSQLHelper(cSingletone.db);

        /// <summary>
        /// Lists detail lines for operations 3, 4, 7 and 15 where ISSDAT is between FDate and
        /// TDate, both ends included, and whose item belongs to supplier SupID. The supplier filter
        /// is a subquery on ItemsTable, so a line whose item_id has no ItemsTable row with that
        /// sup_id is left out.
        /// </summary>
        public List<object> getSalesProfit(int SupID,int FDate, int TDate)
        {
            List<object> list = new List<object>();
            string qry = string.Format(@"select INVNO,ISSDAT,item_code,itmname,Item_qty,Item_Price As SPRIC,Item_Discount,Item_Cost As CPRIC,Operation_Type,Operation_Ar_Name as MOVMNT from 
TransactionsDetailsTable T,OperationsTable O where t.Operation_ID = o.Operation_ID and  t.Operation_ID in (3,4,7,15) and item_id in (select id from ItemsTable where sup_id = {0}) and ISSDAT between {1} and {2}", SupID, FDate, TDate);
            DataTable dt = helper.executeQuery(qry);

            // A null result or a table with no rows gives an empty list, never null.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // A field that is DBNull or not numeric stays 0, because ToString gives a
                    // string that TryParse rejects, and TryParse then sets its out value to 0.
                    decimal sPRIC = 0, cPRIC = 0, QTY = 0,disc=0;
                    decimal.TryParse(dr["Item_qty"].ToString(), out QTY);
                    decimal.TryParse(dr["SPRIC"].ToString(), out sPRIC);
                    decimal.TryParse(dr["Item_Discount"].ToString(), out disc);
                    decimal.TryParse(dr["CPRIC"].ToString(), out cPRIC);
                    string op = dr["Operation_Type"].ToString();
                    // Only lines whose operation type is "-" are adjusted. Their net price (price
                    // less discount) and cost are negated so that summing SPRIC and CPRIC across
                    // mixed operations nets those lines out.
                    if(op== "-")
                    {
                        // Example: price 10, discount 2 and cost 6 become SPRIC -8 and CPRIC -6.
                        // Lines of other types keep SPRIC as the price before discount, and the
                        // discount itself is not in the output.
                        sPRIC = (sPRIC - disc) * -1;
                        cPRIC = cPRIC * -1;
                    }
                    // The quantity is the parsed value and is never negated. The text fields pass
                    // through as the raw column values, DBNull included.
                    list.Add(new
                    {
                        INVNO = dr["INVNO"],
                        ISSDAT = dr["ISSDAT"],
                        MOVMNT = dr["MOVMNT"],
                        item_code = dr["item_code"],
                        itmname = dr["itmname"],
                        Item_qty = QTY,
                        SPRIC = sPRIC,
                        CPRIC = cPRIC
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Shapes rows the same way as getSalesProfit, but filters on one item_id and orders by
        /// ISSDAT, so the list reads in date order.
        /// </summary>
        public List<object> getItemSalesProfit(int ItemID, int FDate, int TDate)
        {
            List<object> list = new List<object>();
            string qry = string.Format(@"select INVNO,ISSDAT,item_code,itmname,Item_qty,Item_Price As SPRIC,Item_Discount,Item_Cost As CPRIC,Operation_Type,Operation_Ar_Name as MOVMNT from 
TransactionsDetailsTable T,OperationsTable O where t.Operation_ID = o.Operation_ID and  t.Operation_ID in (3,4,7,15) and item_id = {0} and ISSDAT between {1} and {2} order by ISSDAT", ItemID, FDate, TDate);
            DataTable dt = helper.executeQuery(qry);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    decimal sPRIC = 0, cPRIC = 0, QTY = 0, disc = 0;
                    decimal.TryParse(dr["Item_qty"].ToString(), out QTY);
                    decimal.TryParse(dr["SPRIC"].ToString(), out sPRIC);
                    decimal.TryParse(dr["Item_Discount"].ToString(), out disc);
                    decimal.TryParse(dr["CPRIC"].ToString(), out cPRIC);
                    string op = dr["Operation_Type"].ToString();
                    if (op == "-")
                    {
                        sPRIC = (sPRIC - disc) * -1;
                        cPRIC = cPRIC * -1;
                    }
                    list.Add(new
                    {
                        INVNO = dr["INVNO"],
                        ISSDAT = dr["ISSDAT"],
                        MOVMNT = dr["MOVMNT"],
                        item_code = dr["item_code"],
                        itmname = dr["itmname"],
                        Item_qty = QTY,
                        SPRIC = sPRIC,
                        CPRIC = cPRIC
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Totals per operation (3, 4, 7 or 20) for headers whose Transaction_Dates fall in the
        /// range. Quantity times price, quantity times discount and quantity times cost are each
        /// summed and rounded to 2 places in SQL. The range here is on the header table, not on the
        /// ISSDAT of detail lines as in the methods above.
        /// </summary>
        public List<object> getTransactionsSummaryProfit(int FDate, int TDate)
        {
            DataTable dt = helper.executeQuery(string.Format(@"select o.Operation_ID as movmnt,Operation_Ar_Name,round(sum(Item_qty * Item_Price), 2) As Total, round(sum(Item_qty *Item_Discount), 2) As Discount, round(sum(Item_qty * Item_Cost), 2) as Cost,BOX_Affect from TransactionsTable h, TransactionsDetailsTable d,OperationsTable o  where h.Transaction_ID = d.Transaction_ID and h.operation_id = o.operation_id  and o.Operation_ID in (3,4,7,20) and h.Transaction_Dates between {0} and {1} group by o.Operation_ID,Operation_Ar_Name,Box_Affect",FDate,TDate));
            List<object> li = new List<object>();
            foreach (DataRow dr in dt.Rows)
            {
                decimal total = 0, disc = 0, cost = 0,profit=0;
                decimal.TryParse(dr["Total"].ToString(), out total);
                decimal.TryParse(dr["Discount"].ToString(), out disc);
                decimal.TryParse(dr["Cost"].ToString(), out cost);
                // Example: Total 100, Discount 5 and Cost 60 give a profit of 35. With BOX_Affect
                // "-", compared after Trim, the profit becomes -35.
                profit = total - disc - cost;
                if (dr["BOX_Affect"].ToString().Trim() == "-") profit = profit * -1;
                // Total, Discount and Cost are handed back as the raw column objects; only Profit
                // is a parsed decimal.
                li.Add(new
                {
                    movmnt = dr["movmnt"],
                    Operation_Ar_Name = dr["Operation_Ar_Name"],
                    Total = dr["Total"],
                    Discount = dr["Discount"],
                    Cost = dr["Cost"],
                    Profit = profit
                });
            }
            return li;
        }

        /// <summary>
        /// Per-invoice profit for the single operation id MOVMNT, with rows grouped by d.invno
        /// within that operation. Unlike the summary, the sums are not rounded. A null Item_Cost
        /// counts as 0 in SQL, so Cost is 0 rather than null when every line of an invoice lacks a
        /// cost.
        /// </summary>
        public List<object> ListInvoiceProfit(int MOVMNT, int FDate, int TDate)
        {
            DataTable dt = helper.executeQuery(string.Format(@"select o.Operation_ID as movmnt,Operation_Ar_Name,d.invno,sum(Item_qty * Item_Price) As Total, sum(Item_qty *Item_Discount) As Discount,sum(Item_qty * isnull(Item_Cost,0)) as Cost,BOX_Affect from TransactionsTable h, TransactionsDetailsTable d,OperationsTable o  where h.Transaction_ID = d.Transaction_ID and h.operation_id = o.operation_id  and o.Operation_ID = {0} and h.Transaction_Dates between {1} and {2} group by o.Operation_ID,Operation_Ar_Name,Box_Affect,d.invno", MOVMNT, FDate, TDate));
            List<object> li = new List<object>();
            foreach (DataRow dr in dt.Rows)
            {
                decimal total = 0, disc = 0, cost = 0, profit = 0;
                decimal.TryParse(dr["Total"].ToString(), out total);
                decimal.TryParse(dr["Discount"].ToString(), out disc);
                decimal.TryParse(dr["Cost"].ToString(), out cost);
                profit = total - disc - cost;
                if (dr["BOX_Affect"].ToString().Trim() == "-") profit = profit * -1;
                li.Add(new
                {
                    movmnt = dr["movmnt"],
                    Operation_Ar_Name = dr["Operation_Ar_Name"],
                    INVNO = dr["INVNO"],
                    Total = dr["Total"],
                    Discount = dr["Discount"],
                    Cost = dr["Cost"],
                    Profit = profit
                });
            }
            return li;
        }

        /// <summary>
        /// Same as the overload above, with an added SALCODE = SalesMan filter; the profit sign
        /// rule and the output shape are the same.
        /// </summary>
        public List<object> ListInvoiceProfit(int MOVMNT, int FDate, int TDate,int SalesMan)
        {
            DataTable dt = helper.executeQuery(string.Format(@"select o.Operation_ID as movmnt,Operation_Ar_Name,d.invno,sum(Item_qty * Item_Price) As Total, sum(Item_qty *Item_Discount) As Discount,sum(Item_qty * isnull(Item_Cost,0)) as Cost,BOX_Affect from TransactionsTable h, TransactionsDetailsTable d,OperationsTable o  where h.Transaction_ID = d.Transaction_ID and h.operation_id = o.operation_id  and o.Operation_ID = {0} and h.Transaction_Dates between {1} and {2} and SALCODE = {3} group by o.Operation_ID,Operation_Ar_Name,Box_Affect,d.invno", MOVMNT, FDate, TDate, SalesMan));
            List<object> li = new List<object>();
            foreach (DataRow dr in dt.Rows)
            {
                decimal total = 0, disc = 0, cost = 0, profit = 0;
                decimal.TryParse(dr["Total"].ToString(), out total);
                decimal.TryParse(dr["Discount"].ToString(), out disc);
                decimal.TryParse(dr["Cost"].ToString(), out cost);
                profit = total - disc - cost;
                if (dr["BOX_Affect"].ToString().Trim() == "-") profit = profit * -1;
                li.Add(new
                {
                    movmnt = dr["movmnt"],
                    Operation_Ar_Name = dr["Operation_Ar_Name"],
                    INVNO = dr["INVNO"],
                    Total = dr["Total"],
                    Discount = dr["Discount"],
                    Cost = dr["Cost"],
                    Profit = profit
                });
            }
            return li;
        }

    }
}
