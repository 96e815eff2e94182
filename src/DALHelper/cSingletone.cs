namespace DALHelper
{
    /// <summary>
    /// Settings shared by the report classes. The calling program sets db before it creates one.
    /// </summary>
    public class cSingletone
    {
        /// <summary>
        /// The connection string of the SQL Server database.
        /// </summary>
        public static string db;
    }
}
