// 替身（stand-in）：这不是微软的 SQL Server 客户端。
// These machines have no SQL Server, and the real Microsoft.Data.SqlClient does not run under Mono,
// so this assembly stands in for it with only the types and members that DAL and claSqlConnDB
// call. It runs every statement on MariaDB through MySql.Data, in the database that the SQL Server
// connection string names, and rewrites only the T-SQL forms that DAL sends (see ToMySql).
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;

namespace Microsoft.Data.SqlClient
{
    /// <summary>
    /// 命令参数。Like the real one it belongs to one collection at a time, until that is cleared.
    /// </summary>
    public class SqlParameter
    {
        internal SqlParameterCollection Parent;

        public SqlParameter(string parameterName, SqlDbType dbType)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
        }
        public SqlParameter(string parameterName, SqlDbType dbType, int size) : this(parameterName, dbType)
        {
            Size = size;
        }
        public string ParameterName { get; set; }
        public SqlDbType SqlDbType { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
    }

    public class SqlParameterCollection
    {
        internal readonly List<SqlParameter> Items = new List<SqlParameter>();

        public SqlParameter Add(SqlParameter value)
        {
            if (value.Parent != null)
            {
                throw new ArgumentException("The SqlParameter is already contained by another SqlParameterCollection.");
            }
            value.Parent = this;
            Items.Add(value);
            return value;
        }
        public void Clear()
        {
            foreach (SqlParameter parm in Items)
                parm.Parent = null;
            Items.Clear();
        }
    }

    public class SqlConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        /// <summary>
        /// Takes the SQL Server form (Data Source, Initial Catalog, User ID, Password), which
        /// MySql.Data reads as well; the table names are Chinese, so the character set is utf8mb4.
        /// </summary>
        public SqlConnection(string connectionString)
        {
            Inner = new MySqlConnection(new MySqlConnectionStringBuilder(connectionString) { CharacterSet = "utf8mb4" }.ConnectionString);
        }
        public ConnectionState State => Inner.State;
        /// <summary>
        /// Reads as SQL Server does by default (READ COMMITTED). MariaDB's REPEATABLE READ would
        /// lock the rows that (SELECT MAX(ID)+1 FROM 全局状态) reads, so two devices inserting at
        /// once would deadlock.
        /// </summary>
        public void Open()
        {
            Inner.Open();
            new MySqlCommand("SET SESSION TRANSACTION ISOLATION LEVEL READ COMMITTED", Inner).ExecuteNonQuery();
        }
        public void Close() => Inner.Close();
        public void Dispose() => Inner.Dispose();
    }

    public class SqlCommand
    {
        public SqlConnection Connection { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public int ExecuteNonQuery() => ToMySqlCommand().ExecuteNonQuery();

        internal MySqlCommand ToMySqlCommand()
        {
            MySqlCommand cmd = new MySqlCommand(ToMySql(CommandText), Connection.Inner) { CommandType = CommandType };
            foreach (SqlParameter parm in Parameters.Items)
                cmd.Parameters.AddWithValue(parm.ParameterName, parm.Value ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// T-SQL → MariaDB: [name] quoting, '%'+ @p + '%', SELECT * INTO, dbo.sysobjects, and
        /// IF [NOT] EXISTS (…) BEGIN … END [ELSE BEGIN … END] as IF … THEN … [ELSE …] END IF.
        /// </summary>
        internal static string ToMySql(string vStrSql)
        {
            string sql = Regex.Replace(vStrSql, @"\[([^\]]+)\]", "`$1`");
            sql = Regex.Replace(sql, @"'%'\s*\+\s*(@\w+)\s*\+\s*'%'", "CONCAT('%', $1, '%')");
            sql = Regex.Replace(sql, @"SELECT\s+\*\s+INTO\s+(\S+)\s+FROM", "CREATE TABLE $1 AS SELECT * FROM", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"dbo\.sysobjects\s+where\s+xtype\s*=\s*'U'\s+and\s+Name\s*=", "information_schema.tables where table_schema=DATABASE() and table_name=", RegexOptions.IgnoreCase);
            Match m = Regex.Match(sql, @"^\s*IF\s+(NOT\s+)?EXISTS\s*(\(.*?\))\s*BEGIN\b(.*?)\bEND\b(?:\s*ELSE\s+BEGIN\b(.*?)\bEND\b)?\s*;?\s*$", RegexOptions.Singleline);
            if (m.Success)
            {
                sql = "IF " + m.Groups[1].Value + "EXISTS " + m.Groups[2].Value + " THEN " + m.Groups[3].Value
                    + (m.Groups[4].Success ? " ELSE " + m.Groups[4].Value : "") + " END IF";
            }
            return sql;
        }
    }

    public class SqlDataAdapter
    {
        public SqlCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet) => new MySqlDataAdapter(SelectCommand.ToMySqlCommand()).Fill(dataSet);
    }
}
