using DALHelper;
using System;
using System.Data;
using System.Linq;
using Stubs;

namespace DAL.Reports.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in once, on a free loopback port, with src/schema.sql and data.sql,
    /// and points cSingletone.db at it, as a calling program would.
    /// </summary>
    public abstract class ReportTest
    {
        static SqlServer server;

        protected ReportTest()
        {
            lock (typeof(ReportTest))
            {
                if (server == null)
                {
                    server = new SqlServer(0, "schema.sql", "data.sql");
                    cSingletone.db = "Server=127.0.0.1," + server.Port;
                }
            }
        }

        /// <summary>
        /// A property of a row that a report returns as an anonymous object.
        /// </summary>
        protected static object P(object row, string name)
        {
            return row.GetType().GetProperty(name).GetValue(row);
        }

        /// <summary>
        /// A table's rows, each as its values joined by '|', sorted.
        /// </summary>
        protected static string[] Lines(DataTable dt)
        {
            return dt.Rows.Cast<DataRow>().Select(dr => string.Join("|", dr.ItemArray)).OrderBy(s => s).ToArray();
        }

        protected static decimal D(object value)
        {
            return Convert.ToDecimal(value);
        }
    }
}
