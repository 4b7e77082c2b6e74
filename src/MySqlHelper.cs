/*
 * Wraps MySql.Data for one-off commands. Every public method builds a new MySqlCommand and hands
 * it to PrepareCommand, which opens the connection if needed and attaches text, type, transaction
 * and parameters. Methods taking a connection string create their own connection and close it
 * before returning, except ExecuteReader, whose connection closes with the reader; methods taking
 * a connection or transaction leave it open and with the caller. After running, most methods clear
 * the command's parameters.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;


namespace DataCollectServer
{
    public class MySqlHelper
    {
        /// <summary>
        /// Returns an unopened connection; the caller opens and disposes it, or passes it to the
        /// overloads that take a connection.
        /// </summary>
        public static MySqlConnection GetConnection(string connectionString)
        {
            return new MySqlConnection(connectionString);

        }
        #region ExecuteNonQuery 方法
        /// <summary>
        /// 执行SQL语句（增、删、改），不返回结果集。
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回执行受影响行数</returns>
        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            // The using block closes the connection on return, even if the command throws.
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                int val = cmd.ExecuteNonQuery();
                // Detaches the caller's parameter objects from this command once it has run.
                cmd.Parameters.Clear();
                return val;
            }
        }
        /// <summary>
        /// 执行SQL语句（增、删、改），不返回结果集
        /// </summary>
        /// <param name="connection">SqlConnection对象</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回执行受影响行数</returns>
        public static int ExecuteNonQuery(MySqlConnection connection, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            // PrepareCommand opens the caller's connection if it is closed, and it stays open
            // afterwards.
            PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// 执行SQL语句（增、删、改），不返回结果集
        /// </summary>
        /// <param name="trans">SqlTransaction对象</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回执行受影响行数</returns>
        public static int ExecuteNonQuery(MySqlTransaction trans, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            // Runs on the transaction's own connection; commit or rollback stays with the caller.
            PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }
        #endregion
        #region ExecuteReader 方法
        /// <summary>
        /// 执行SQL语句（查询、获取数据），返回MySqlDataReader
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回MySqlDataReader结果集</returns>
        public static MySqlDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            // No using block: the returned reader still reads from this connection after the
            // method returns.
            MySqlConnection conn = new MySqlConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                // CloseConnection ties the connection to the reader, so the caller must close or
                // dispose the reader to release it.
                MySqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return rdr;
            }
            catch
            {
                // On failure there is no reader to close the connection, so it is closed here
                // before rethrowing.
                conn.Close();
                throw;
            }
        }
        #endregion
        #region ExecuteDataSet 方法

        /// <summary>
        /// 执行SQL语句（查询、获取数据），返回DataSet数据集
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回DataSet数据集</returns>
        public static DataSet GetDataSet(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            MySqlConnection conn = new MySqlConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                MySqlDataAdapter da = new MySqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                // Fill puts each result set of the command into its own table of the DataSet.
                da.Fill(ds);
                cmd.Parameters.Clear();
                // Closed explicitly because this connection is not in a using block.
                conn.Close();
                return ds;
            }
            catch (Exception e)
            {
                conn.Close();
                throw e;
            }
        }
        #endregion
        #region ExecuteDataTable 数据表

        /// <summary>
        /// 执行SQL语句（查询、获取数据），返回DataSet数据集
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回DataTable数据集</returns>
        public static DataTable GetDataTable(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            MySqlConnection conn = new MySqlConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                MySqlDataAdapter da = new MySqlDataAdapter();
                da.SelectCommand = cmd;
                DataTable dt = new DataTable();
                // Filling a DataTable takes only the first result set.
                da.Fill(dt);
                cmd.Parameters.Clear();
                // Closed explicitly for the same reason as in GetDataSet.
                conn.Close();
                return dt;
            }
            catch (Exception e)
            {
                conn.Close();
                throw e;
            }
        }
        #endregion
        #region ExecuteScalar 方法
        /// <summary>
        /// 执行查询，并返回查询所返回的结果集中第一行第一列的值。忽略额外的列或行
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回查询结果集中的第一行第一列的值</returns>
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                // First column of the first row, or null when the query returns no rows.
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }
        /// <summary>
        /// 执行查询，并返回查询所返回的结果集中第一行第一列的值。忽略额外的列或行
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回查询结果集中的第一行第一列的值</returns>
        public static object ExecuteNonExist(string connectionString, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                // The affected-row count is dropped; the result is the auto-increment id of the
                // row this command inserted, boxed as a long.
                cmd.ExecuteNonQuery();
                return cmd.LastInsertedId;
            }
        }

        /// <summary>
        /// 执行SQL语句（查询、获取数据），并返回查询所返回的结果集中第一行第一列的值。忽略额外的列或行
        /// </summary>
        /// <param name="connection">SqlConnection对象</param>
        /// <param name="cmdType">命令类型(存储过程, 文本)</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="commandParameters">执行命令所用参数的集合</param>
        /// <returns>返回查询结果集中的第一行第一列的值</returns>
        public static object ExecuteScalar(MySqlConnection connection, CommandType cmdType, string cmdText, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            // The caller's connection is opened here if closed and left open.
            PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }
        #endregion
        /// <summary>
        /// 准备执行一个命令
        /// </summary>
        /// <param name="cmd">SqlCommand 对象</param>
        /// <param name="conn">SqlConnection 对象</param>
        /// <param name="trans">SqlTransaction 对象</param>
        /// <param name="cmdType">命令类型, 例如 存储过程 或者 文本</param>
        /// <param name="cmdText">命令文本,例如:Select * from SE</param>
        /// <param name="cmdParms">执行命令的参数</param>
        private static void PrepareCommand(MySqlCommand cmd, MySqlConnection conn, MySqlTransaction trans, CommandType cmdType, string cmdText, MySqlParameter[] cmdParms)
        {
            // Opening only when not open lets callers pass either a fresh connection from the
            // string overloads or one they already opened.
            if (conn.State != ConnectionState.Open)
                conn.Open();

            cmd.Connection = conn;
            cmd.CommandText = cmdText;

            // A null transaction leaves the command without one, as the non-transaction overloads
            // need.
            if (trans != null)
                cmd.Transaction = trans;

            cmd.CommandType = cmdType;

            // A null array adds nothing; each parameter is added as given, so its name must match
            // a placeholder in cmdText.
            if (cmdParms != null)
            {
                foreach (MySqlParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
        }
    }
}
