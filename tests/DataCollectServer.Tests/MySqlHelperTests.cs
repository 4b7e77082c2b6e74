/*
 * Runs each public MySqlHelper method against the database named by the DatabaseConnStr connection
 * string, using rows in t_dxh_lakes whose codes start with H8 or H9. Each test deletes its own
 * prefix first, so reruns see the same counts. The tests cover the overloads taking a connection
 * string, those taking a caller's connection or transaction, and the release of pooled connections
 * after a failing query.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;
using Xunit;

namespace DataCollectServer.Tests;

/// <summary>
/// Every public method of MySqlHelper against netcoredev.
/// </summary>
public class MySqlHelperTests
{
    static readonly string strConn = ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString();

    static MySqlParameter Parm(object value) => new MySqlParameter("@Name", value);

    [Fact]
    public void EveryMethodRunsItsStatement()
    {
        Db.My("DELETE FROM t_dxh_lakes WHERE LakesCode LIKE 'H8%'");

        // The returned value is the generated key: it is positive, and it later finds H801 by
        // LakesUID.
        object id = MySqlHelper.ExecuteNonExist(strConn, CommandType.Text, "INSERT INTO t_dxh_lakes (LakesCode,LakesName) VALUES ('H801',@Name)", Parm("一号"));
        Assert.True(Convert.ToInt64(id) > 0);
        Assert.Equal(1, MySqlHelper.ExecuteNonQuery(strConn, CommandType.Text, "INSERT INTO t_dxh_lakes (LakesCode,LakesName) VALUES ('H802',@Name)", Parm("二号")));
        Assert.Equal("H801", MySqlHelper.ExecuteScalar(strConn, CommandType.Text, "SELECT LakesCode FROM t_dxh_lakes WHERE LakesUID=@Name", Parm(id)));
        // No matching row yields null rather than DBNull.
        Assert.Null(MySqlHelper.ExecuteScalar(strConn, CommandType.Text, "SELECT LakesCode FROM t_dxh_lakes WHERE LakesName=@Name", Parm("无")));

        // Two statements separated by a semicolon come back as two tables, in statement order.
        DataSet ds = MySqlHelper.GetDataSet(strConn, CommandType.Text, "SELECT LakesName FROM t_dxh_lakes WHERE LakesCode='H801'; SELECT LakesName FROM t_dxh_lakes WHERE LakesCode='H802'");
        Assert.Equal(2, ds.Tables.Count);
        Assert.Equal("二号", ds.Tables[1].Rows[0][0]);
        Assert.Equal(2, MySqlHelper.GetDataTable(strConn, CommandType.Text, "SELECT * FROM t_dxh_lakes WHERE LakesCode LIKE 'H8%'").Rows.Count);

        using (MySqlDataReader rdr = MySqlHelper.ExecuteReader(strConn, CommandType.Text, "SELECT LakesName FROM t_dxh_lakes WHERE LakesCode=@Name", Parm("H802")))
        {
            Assert.True(rdr.Read());
            Assert.Equal("二号", rdr.GetString(0));
        }
    }

    [Fact]
    public void CallerOwnsTheConnectionAndTheTransaction()
    {
        Db.My("DELETE FROM t_dxh_lakes WHERE LakesCode LIKE 'H9%'");

        using (MySqlConnection conn = MySqlHelper.GetConnection(strConn))
        {
            // GetConnection hands back the connection unopened; the call below opens it and leaves
            // it open for the calls after it.
            Assert.Equal(ConnectionState.Closed, conn.State);
            MySqlHelper.ExecuteNonQuery(conn, CommandType.Text, "INSERT INTO t_dxh_lakes (LakesCode,LakesName) VALUES ('H901',@Name)", Parm("甲"));
            Assert.Equal(ConnectionState.Open, conn.State);
            // COUNT(*) comes back as a 64-bit integer, hence 1L.
            Assert.Equal(1L, MySqlHelper.ExecuteScalar(conn, CommandType.Text, "SELECT COUNT(*) FROM t_dxh_lakes WHERE LakesName=@Name", Parm("甲")));

            MySqlTransaction trans = conn.BeginTransaction();
            MySqlHelper.ExecuteNonQuery(trans, CommandType.Text, "INSERT INTO t_dxh_lakes (LakesCode,LakesName) VALUES ('H902',@Name)", Parm("乙"));
            // Rolling back undoes the H902 insert, so only H901 remains after the connection is
            // disposed.
            trans.Rollback();
        }
        Assert.Single(Db.MyTable("SELECT * FROM t_dxh_lakes WHERE LakesCode LIKE 'H9%'").Rows);
    }

    [Fact]
    public void AFailedQueryReleasesItsConnection()
    {
        // One pooled connection: a leaked one would make the next call wait for the pool in vain.
        string strOne = strConn + ";Max Pool Size=1;Connection Timeout=3";

        Assert.ThrowsAny<MySqlException>(() => MySqlHelper.GetDataSet(strOne, CommandType.Text, "SELECT * FROM 无此表"));
        // Succeeds only if the failed call above gave its single pooled connection back.
        Assert.NotNull(MySqlHelper.ExecuteScalar(strOne, CommandType.Text, "SELECT 1"));
        Assert.ThrowsAny<MySqlException>(() => MySqlHelper.GetDataTable(strOne, CommandType.Text, "SELECT * FROM 无此表"));
        Assert.NotNull(MySqlHelper.ExecuteScalar(strOne, CommandType.Text, "SELECT 1"));
    }
}
