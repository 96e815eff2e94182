/*
 * Lists TAX1 amounts per transaction for the chosen operations in a date range, signing each row
 * by its VATOPR flag so the list sums to a net figure.
 */
using DALHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DAL.Reports
{
    public class TAX1
    {
        cSQLHelper helper = new cSQLHelper(cSingletone.db);
        public List<object> getReport(string MOVMNTs, int FDate, int TDate)
        {
            List<object> li = new List<object>();
            // Keeps only the trimmed comma-separated tokens that parse as integers; a null MOVMNTs
            // counts as empty.
            string ids = string.Join(",", (MOVMNTs ?? "").Split(',').Select(s => s.Trim()).Where(s => { int n; return int.TryParse(s, out n); }));
            DataTable dt = helper.executeQuery(string.Format("select Operation_Ar_Name,Transaction_No,Transaction_Dates,Transaction_Amount,TAX1AMT,VATOPR from TransactionsTable T,OperationsTable O where t.Operation_ID = o.Operation_ID and o.Operation_ID in ({0}) and Transaction_Dates between {1} and {2}", ids, FDate, TDate));
            foreach(DataRow dr in dt.Rows)
            {
                decimal AMT = 0, TAX1 = 0;
                decimal.TryParse(dr["Transaction_Amount"].ToString(), out AMT);
                decimal.TryParse(dr["TAX1AMT"].ToString(), out TAX1);
                // The flag is compared without Trim, so it must be exactly "-". Example: amount
                // 200 and TAX1 10 become -200 and -10.
                if(dr["VATOPR"].ToString() == "-")
                {
                    AMT = AMT * -1;
                    TAX1 = TAX1 * -1;
                }

                // Transaction_Amount and TAX1AMT are the parsed, signed decimals; the other fields
                // are raw column values.
                li.Add(new
                {
                    Operation_Ar_Name = dr["Operation_Ar_Name"],
                    Transaction_Dates = dr["Transaction_Dates"],
                    Transaction_No = dr["Transaction_No"],
                    Transaction_Amount = AMT,
                    TAX1AMT = TAX1
                });
                
            }
            return li;
        }
    }
}
