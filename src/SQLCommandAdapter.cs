using System;
using System.Data.OleDb;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Opens the project's language database, an Access file, through its OLE DB provider.
    /// </summary>
    internal static class SQLCommandAdapter
    {
        public static OleDbConnection CreateConnection(string databasePath)
        {
            return new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + databasePath);
        }
    }

    internal static class SQLHelper
    {
        /// <summary>
        /// SELECT with the columns joined by ", " FROM the table.
        /// </summary>
        public static string CreateSelectSQL(string table, string[] columns)
        {
            return "SELECT " + string.Join(", ", columns) + " FROM " + table;
        }
    }
}
