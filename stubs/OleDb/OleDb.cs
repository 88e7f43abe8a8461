// Stand-in for the Microsoft Access engine reached through System.Data.OleDb ("Provider=Microsoft.ACE.OLEDB.12.0"),
// which cannot be had here (Mono's own OleDb throws NotImplementedException). Only the members the code calls.
// Compiled into Webdisk.dll, so the code's unchanged `using System.Data.OleDb;` binds to these classes (CS0436).
// The work is handed to SQLite through Mono.Data.Sqlite; AccessSql rewrites what SQLite reads otherwise than Access.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection Inner;

        public OleDbConnection(string connectionString)
        {
            string file = "";
            foreach (string part in connectionString.Split(';'))
            {
                int i = part.IndexOf('=');
                if (i > 0 && part.Substring(0, i).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    file = part.Substring(i + 1).Trim();
            }
            // Only Data Source is kept and that file is opened as a SQLite database, so an Access
            // .mdb or .accdb file cannot be read, and other keys, such as a database password, are
            // dropped.
            Inner = new SqliteConnection("Data Source=" + file + ";Version=3;Default Timeout=30");
        }

        public void Open()
        {
            AccessSql.Register();
            Inner.Open();
        }

        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
    }

    public class OleDbParameter
    {
        public string ParameterName;
        public object Value;

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
    }

    public class OleDbCommand : IDisposable
    {
        public string CommandText;
        public OleDbConnection Connection;
        public OleDbParameterCollection Parameters = new OleDbParameterCollection();

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        internal SqliteCommand Build()
        {
            SqliteCommand cmd = new SqliteCommand(AccessSql.Rewrite(CommandText, Connection.Inner), Connection.Inner);
            foreach (OleDbParameter p in Parameters)
                cmd.Parameters.Add(new SqliteParameter { Value = AccessSql.ToDb(p.Value) });
            return cmd;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Build()) return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand cmd = Build()) return cmd.ExecuteScalar();
        }

        public OleDbDataReader ExecuteReader(CommandBehavior behavior = CommandBehavior.Default)
        {
            return new OleDbDataReader(Build().ExecuteReader(behavior));
        }

        public void Dispose() { }
    }

    public class OleDbDataReader : IDisposable
    {
        readonly SqliteDataReader inner;
        internal OleDbDataReader(SqliteDataReader reader) { inner = reader; }
        public bool Read() { return inner.Read(); }
        public object this[int i] { get { return inner[i]; } }
        public object this[string name] { get { return inner[name]; } }
        public int FieldCount { get { return inner.FieldCount; } }
        public bool HasRows { get { return inner.HasRows; } }
        public void Close() { inner.Close(); }
        public void Dispose() { inner.Dispose(); }
    }

    public class OleDbDataAdapter : IDisposable
    {
        readonly OleDbCommand select;

        public OleDbDataAdapter(OleDbCommand selectCommand) { select = selectCommand; }

        public int Fill(DataSet dataSet)
        {
            using (SqliteDataAdapter a = new SqliteDataAdapter(select.Build())) return a.Fill(dataSet);
        }

        public int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable)
        {
            using (SqliteDataAdapter a = new SqliteDataAdapter(select.Build()))
                return a.Fill(dataSet, Math.Max(startRecord, 0), maxRecords, srcTable);
        }

        public void Dispose() { }
    }
}
