using DAL.Reports;
using DALHelper;
using System;
using System.Data;

namespace Example
{
    /// <summary>
    /// Example CONNECTION-STRING FDATE TDATE: prints the sales and returns totals and the profit per
    /// operation over the range (dates as yyyyMMdd), one line a row.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            cSingletone.db = args[0];
            int FDate, TDate;
            int.TryParse(args[1], out FDate);
            int.TryParse(args[2], out TDate);

            foreach (DataRow dr in new Sales().getSummaryReport(FDate, TDate).Rows)
                Console.WriteLine("Sales {0}, returns {1}", dr["STotal"], dr["RTotal"]);

            foreach (object row in new Profits().getTransactionsSummaryProfit(FDate, TDate))
                Console.WriteLine(row);
        }
    }
}
