using DALHelper;
using System;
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

        protected static decimal D(object value)
        {
            return Convert.ToDecimal(value);
        }
    }
}
