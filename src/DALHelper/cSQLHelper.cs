/*
 * Runs SQL text or stored procedures against SQL Server and returns the rows in a new DataTable.
 * Each public method passes its command type and optional parameters to execute, which builds a
 * connection from the stored string for every call.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
namespace DALHelper
{
    /// <summary>
    /// Runs one command per call on a new connection and returns its rows as a DataTable.
    /// </summary>
    public class cSQLHelper
    {
        string connectionString;

        public cSQLHelper(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataTable executeQuery(string qry)
        {
            return execute(qry, CommandType.Text, null);
        }

        public DataTable executeQuery(string qry, List<SqlParameter> pars)
        {
            return execute(qry, CommandType.Text, pars);
        }

        /// <summary>
        /// Runs the stored procedure procName with the given parameters.
        /// </summary>
        public DataTable executeReportProcedure(string procName, List<SqlParameter> pars)
        {
            return execute(procName, CommandType.StoredProcedure, pars);
        }

        DataTable execute(string text, CommandType type, List<SqlParameter> pars)
        {
            DataTable dt = new DataTable();
            // These using blocks dispose the connection and command even when Fill throws, so the
            // exception reaches the caller.
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(text, con))
            {
                cmd.CommandType = type;
                // A null list means the command runs with no parameters.
                if (pars != null)
                    cmd.Parameters.AddRange(pars.ToArray());
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // Fill opens a closed connection itself and closes it afterwards, so no
                    // explicit Open is needed.
                    da.Fill(dt);
                }
            }
            return dt;
        }
    }
}
