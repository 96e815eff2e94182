/*
 * Reads stock snapshots that STITMSTK stores under an integer CALDAT. One method lists the
 * distinct snapshot dates, newest first. The other values every item of one snapshot at a chosen
 * cost column.
 */
using DALHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DAL.Reports
{
    public class StockReports
    {
        cSQLHelper helper = new cSQLHelper(cSingletone.db);
        public List<object> ListStockCalDate()
        {
            DataTable dt = helper.executeQuery("select distinct CALDAT from STITMSTK order by CALDAT desc ");
            List<object> li = new List<object>();
            foreach (DataRow dr in dt.Rows)
            {
                int cDat = 0;
                int.TryParse(dr["CALDAT"].ToString(), out cDat);
                // The custom format puts hyphens between digit groups, so 12345678 shows as
                // "1234-56-78". A CALDAT that fails to parse stays 0 and shows as "--".
                li.Add(new { DateOnly = cDat.ToString("####-##-##"), DateInt = cDat });
            }
            return li;
        }

        public List<object> getCalStock(int CALDAT,char PriceOption)
        {
            DataTable dt = helper.executeQuery(string.Format(@"select ItemCode,ItemDescription As ITMNAME,InQty,OutQty,BCOST,LCOST from STITMSTK s,ItemsTable i where s.ITMID = i.ID and CALDAT = {0}", CALDAT));
            List<object> li = new List<object>();
            foreach (DataRow dr in dt.Rows)
            {
                decimal qIn = 0, qOut = 0, pric = 0;
                decimal.TryParse(dr["InQty"].ToString(), out qIn);
                decimal.TryParse(dr["OutQty"].ToString(), out qOut);
                // "L" or "l" picks LCOST; any other character picks BCOST.
                if (PriceOption.ToString().ToUpper() == "L")
                    decimal.TryParse(dr["LCOST"].ToString(), out pric);
                else
                    decimal.TryParse(dr["BCOST"].ToString(), out pric);
                li.Add(new
                {
                    ITEMCODE = dr["ItemCode"],
                    ITMNAME = dr["ITMNAME"],
                    Qty = qIn - qOut,
                    pric = pric,
                    TotalCost = (qIn - qOut)*pric
                });
            }
            return li;
        }
    }
}
