using System.Configuration;
using System.Data;
using Microsoft.Data.SqlClient;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataCollectServer.Tests;

/// <summary>
/// Seeds and reads back rows: netcoredev through MySqlHelper, the SQL Server tables through
/// claSqlConnDB, both with the program's own connection strings.
/// </summary>
static class Db
{
    static readonly string strMySql = ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString();

    public static void My(string sql, params object[] values) => MySqlHelper.ExecuteNonQuery(strMySql, CommandType.Text, sql, Parms(values));

    public static DataTable MyTable(string sql, params object[] values) => MySqlHelper.GetDataTable(strMySql, CommandType.Text, sql, Parms(values));

    public static void Sql(string sql, params object[] values) => claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, sql, SqlParms(values));

    public static DataTable SqlTable(string sql, params object[] values) => claSqlConnDB.ExecuteDataset(claSqlConnDB.gStrConnDefault, CommandType.Text, sql, SqlParms(values)).Tables[0];

    /// <summary>
    /// Values become @p0, @p1, … in the order given.
    /// </summary>
    static MySqlParameter[] Parms(object[] values) => values.Select((v, i) => new MySqlParameter("@p" + i, v)).ToArray();

    static SqlParameter[] SqlParms(object[] values) => values.Select((v, i) => new SqlParameter("@p" + i, v is int ? SqlDbType.Int : v is float ? SqlDbType.Float : SqlDbType.VarChar) { Value = v }).ToArray();

    /// <summary>
    /// A device row in 设备信息, replacing any earlier one with the same ID, its state row and
    /// this year's history table.
    /// </summary>
    public static void Equip(int id, string clientId, int type, float azgd1, float azgd2, string enabled = "是", int manageId = 0)
    {
        string strHistory = History(id);
        Sql("DELETE FROM 设备信息 WHERE ID=@p0", id);
        Sql("DELETE FROM 全局状态 WHERE 设备ID=@p0", id);
        Sql($"DROP TABLE IF EXISTS {strHistory}");
        Sql("INSERT INTO 设备信息 (ID,名称,ClientId,设备类型,安装高度1,安装高度2,管理ID,是否启用) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)", id, "设备" + id, clientId, type, azgd1, azgd2, manageId, enabled);
    }

    public static string History(int id) => "历史记录_" + id.ToString().PadLeft(6, '0') + "_" + DateTime.Now.Year;
}
