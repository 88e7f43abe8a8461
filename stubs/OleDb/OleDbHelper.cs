// Stand-in for Microsoft.ApplicationBlocks.Data.OleDbHelper (the data access block's OleDb helper): each call opens
// its own connection through the System.Data.OleDb stand-in, runs one statement and closes it.
using System.Data;
using System.Data.OleDb;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class OleDbHelper
    {
        /// <summary>
        /// commandType is never set on the command, so in this stub a stored-procedure name runs as
        /// plain command text. The application block's helper sets CommandType from that argument.
        /// </summary>
        static OleDbCommand Command(OleDbConnection conn, string commandText, OleDbParameter[] parms)
        {
            OleDbCommand cmd = new OleDbCommand(commandText, conn);
            if (parms != null)
                cmd.Parameters.AddRange(parms);
            return cmd;
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params OleDbParameter[] parms)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                return Command(conn, commandText, parms).ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params OleDbParameter[] parms)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                return Command(conn, commandText, parms).ExecuteScalar();
            }
        }

        public static OleDbDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params OleDbParameter[] parms)
        {
            OleDbConnection conn = new OleDbConnection(connectionString);
            conn.Open();
            return Command(conn, commandText, parms).ExecuteReader(CommandBehavior.CloseConnection);
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params OleDbParameter[] parms)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                DataSet ds = new DataSet();
                new OleDbDataAdapter(Command(conn, commandText, parms)).Fill(ds);
                return ds;
            }
        }
    }
}
