/*
 * Reports one salesman's (salcode) transactions over an inclusive integer date range, either as
 * totals per operation or as a row list from QTransactions.
 */
using DALHelper;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
namespace DAL.Reports
{
    public class Salesman
    {
        cSQLHelper helper = new cSQLHelper(cSingletone.db);
        public DataTable getUserReport(int FDATE,int TDATE,int SALMAN )
        {
            // This total adds TAX1AMT to the amount and VATLIN, while getTransactionReport below
            // leaves TAX1AMT out.
            string qry = string.Format(@"select t.operation_id,Operation_Ar_Name,sum(Transaction_Amount+VATLIN+TAX1AMT) As Total from TransactionsTable t,OperationsTable o where t.operation_id = o.Operation_ID and  Transaction_Dates between {0} and {1}  and salcode = {2} group by Operation_Ar_Name,t.operation_id", FDATE,TDATE,SALMAN);
            return helper.executeQuery(qry);
        }

        public DataTable getTransactionReport(int MOVMNT,int FDATE,int TDATE,int SALMAN)
        {
            // Uses the same join limited to the single operation MOVMNT, totalling the amount plus
            // VATLIN only.
            string qry = string.Format(@"select t.operation_id,Operation_Ar_Name,sum(Transaction_Amount+VATLIN) As Total from TransactionsTable t,OperationsTable o where t.operation_id = o.Operation_ID and t.operation_id = {0} and  Transaction_Dates between {1} and {2}  and salcode = {3} group by Operation_Ar_Name,t.operation_id", MOVMNT, FDATE, TDATE, SALMAN);
            return helper.executeQuery(qry);
        }
        public DataTable getTransactionsList(int MOVMNT,int FDATE,int TDATE,int SALMAN)
        {
            // Lists each matching row with a Total computed in SQL as the amount plus VATLIN; a
            // null in either column makes that row's Total null.
            string qry = string.Format(@"select Transaction_Dates,Transaction_No,Dt_Ac_Name,Cr_Ac_Name,Transaction_Title,Transaction_Amount,VATLIN,(Transaction_Amount+VATLIN) As Total from QTransactions where Operation_ID = {0} and  Transaction_Dates between {1} and {2}  and salcode = {3}", MOVMNT, FDATE, TDATE, SALMAN);
            return helper.executeQuery(qry);
        }
    }
}
