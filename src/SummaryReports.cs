/*
 * Summarises one day's transactions per operation for a fixed set of operation ids, returning the
 * amount, VAT and TAX1 sums together with their total.
 */
using DALHelper;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
namespace DAL.Reports
{
    public class SummaryReports
    {
        cSQLHelper helper = new cSQLHelper(cSingletone.db);

        public List<object> getDayTransactionsSummary(int ISSDAT)
        {
            // ISSDAT is matched exactly against Transaction_Dates, so only that single day is
            // read.
            DataTable dt = helper.executeQuery(string.Format(@"select  Transaction_Dates as ISSDAT,Operation_Ar_Name As MOVMNT,T.Operation_ID MOVMNTNO,sum(Transaction_Amount) As Amount,sum(VATLIN) As VAT,sum(TAX1AMT) AS TAX1  from TransactionsTable T,OperationsTable O where T.Operation_ID = O.Operation_ID and T.Operation_ID in (1,2,3,4,5,6,7,26,27) and Transaction_Dates = {0}   group by Operation_Ar_Name,Transaction_Dates,T.Operation_ID",ISSDAT));
            List<object> li = new List<object>();
            foreach (DataRow dr in dt.Rows)
            {
                decimal amount = 0, vat = 0, tax1 = 0;
                decimal.TryParse(dr["Amount"].ToString(), out amount);
                decimal.TryParse(dr["VAT"].ToString(),out vat);
                decimal.TryParse(dr["TAX1"].ToString(), out tax1);
                // Amount, VAT and TAX1 pass through as raw column values, which may be DBNull.
                // Total adds the parsed decimals, where a null counts as 0: Amount 100, VAT null
                // and TAX1 5 give a Total of 105.
                li.Add(new
                {
                    ISSDAT = dr["ISSDAT"],
                    MOVMNT = dr["MOVMNT"],
                    MOVMNTNO = dr["MOVMNTNO"],
                    Amount = dr["Amount"],
                    VAT = dr["VAT"],
                    TAX1 = dr["TAX1"],
                    Total = amount + vat + tax1
                });
            }
            return li;
        }
    }
}
