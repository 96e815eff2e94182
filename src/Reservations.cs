/*
 * Sums reservation earnest for one status, either on a single date or across an inclusive date
 * range, and returns the helper's result table.
 */
using DALHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
namespace DAL.Reports
{
    public class Reservations
    {
        cSQLHelper helper = new cSQLHelper(cSingletone.db);


        public DataTable getReport(int status,DateTime RDate)
        {
            // SUM with no GROUP BY gives one row even when nothing matches, and its value is then
            // null. The date goes in as a parameter, while the status is formatted into the query
            // text.
            string qry = string.Format("select SUM(Reservation_Earnest) from ReservationsHD where Reservation_Status = {0} and Reservation_Date = @Dat",status);
            List<SqlParameter> pars = new List<SqlParameter>();
            pars.Add(new SqlParameter("@Dat", RDate));
            return helper.executeQuery(qry, pars);
        }

        public DataTable getReport(int status, DateTime RDate,DateTime TDate)
        {
            string qry = string.Format("select SUM(Reservation_Earnest) from ReservationsHD where Reservation_Status = {0} and Reservation_Date between @FDat and @TDat", status);
            List<SqlParameter> pars = new List<SqlParameter>();
            pars.Add(new SqlParameter("@FDat", RDate));
            pars.Add(new SqlParameter("@TDat", TDate));
            return helper.executeQuery(qry, pars);
        }
    }
}
