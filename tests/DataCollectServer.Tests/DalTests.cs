/*
 * Each DAL test seeds rows with IDs in the 900s, first deleting any left by earlier runs, then
 * calls DAL and reads the tables back through Db. The data-point tests share SeedPoints, and the
 * management and device tests seed through Db.Equip. The tests all use the same databases, so Db
 * turns off parallel test runs.
 */
using System.Data;
using Xunit;

namespace DataCollectServer.Tests;

/// <summary>
/// Data points, their values and alarms in netcoredev; the management tree, devices
/// and yearly history tables on the SQL Server side.
/// </summary>
public class DalTests
{
    /// <summary>
    /// Lake 900, station 901 and its data points 9011 (client C901, topic up, station 1) and 9012
    /// (client C901, topic down, station 2); data point 9011 alarms above 10 and below 2, and has a
    /// third threshold whose alarm type is missing, which never alarms.
    /// </summary>
    static void SeedPoints()
    {
        // The deletes by fixed ID make reseeding repeatable, so rows from an earlier or failed run
        // cannot add to the counts asserted later.
        Db.My("DELETE FROM t_dxh_lakes WHERE LakesUID=900");
        Db.My("DELETE FROM t_dxh_point WHERE PointUID=901");
        Db.My("DELETE FROM t_dxh_point_data_set WHERE DataPointUID IN (9011,9012)");
        Db.My("DELETE FROM t_dxh_point_alarm_set WHERE DataPointUID=9011");
        Db.My("DELETE FROM t_dxh_alarm_type WHERE AlarmTypeUID IN (901,902)");
        Db.My("DELETE FROM t_dxh_point_value WHERE DataPointUID=9011");
        Db.My("DELETE FROM t_dxh_point_value_record WHERE DataPointUID=9011");
        Db.My("DELETE FROM t_dxh_alarm_record WHERE DataPointUID=9011");
        Db.My("INSERT INTO t_dxh_lakes (LakesUID,LakesCode,LakesName) VALUES (900,'L900','测试湖')");
        // The point starts offline, so the status the online test reads back comes from the DAL
        // call.
        Db.My("INSERT INTO t_dxh_point (PointUID,LakesUID,PointCode,OnLineStatus) VALUES (901,900,'P901',0)");
        // Different topics and station addresses give each GetDataPoint filter exactly one
        // matching row.
        Db.My("INSERT INTO t_dxh_point_data_set (DataPointUID,PointUID,DataPointName,ClientID,Topic,StationAddress,DataTyype) VALUES (9011,901,'水位','C901','up','1','float'),(9012,901,'空高','C901','down','2','float')");
        Db.My("INSERT INTO t_dxh_alarm_type (AlarmTypeUID,AlarmTypeName,AlarmTypeOperator) VALUES (901,'超上限','>'),(902,'超下限','<')");
        Db.My("INSERT INTO t_dxh_point_alarm_set (DataPointUID,AlarmType,AlarmValue) VALUES (9011,901,10),(9011,902,2),(9011,903,0)");
    }

    /// <summary>
    /// Ordering by AlarmRecordUID makes Rows[0] the first alarm opened and Rows[1] the next, which
    /// the later index checks rely on.
    /// </summary>
    static DataTable Alarms() => Db.MyTable("SELECT * FROM t_dxh_alarm_record WHERE DataPointUID=9011 ORDER BY AlarmRecordUID");

    [Fact]
    public void SavePointValueKeepsOneLiveRowARecordEachCallAndOneOpenAlarm()
    {
        SeedPoints();

        DAL.SavePointValue(9011, 12.5f);
        // 13 is still above 10, so it adds a value record but no second alarm.
        DAL.SavePointValue(9011, 13f);

        DataTable dtValue = Db.MyTable("SELECT PointValue FROM t_dxh_point_value WHERE DataPointUID=9011");
        // Only one live row remains, holding the latest value.
        Assert.Equal(13.0, Convert.ToDouble(dtValue.Rows.Cast<DataRow>().Single()[0]), 3);
        Assert.Equal(2, Db.MyTable("SELECT * FROM t_dxh_point_value_record WHERE DataPointUID=9011").Rows.Count);
        DataRow drAlarm = Alarms().Rows.Cast<DataRow>().Single();
        // The record's alarm type is 1, not the threshold's type 901.
        Assert.Equal(1, Convert.ToInt32(drAlarm["AlarmTypeUID"]));
        // The reason is the operator followed by the threshold to three decimals.
        Assert.Equal(">10.000", drAlarm["AlarmReson"]);
        // The alarm keeps the value that opened it, 12.5, not the later 13.
        Assert.Equal(12.5m, drAlarm["AlarmValue"]);

        // Back in range: the open alarm is reset; below the lower bound a new one opens.
        DAL.SavePointValue(9011, 5f);
        // A value of 5 lies between 2 and 10, which resets the open alarm.
        Assert.Equal(1, Convert.ToInt32(Alarms().Rows[0]["IsReset"]));
        DAL.SavePointValue(9011, 1f);
        Assert.Equal("<2.000", Alarms().Rows[1]["AlarmReson"]);
    }

    [Fact]
    public void OfflineRaisesAnOfflineAlarmAndOnlineResetsIt()
    {
        SeedPoints();

        DAL.UpdatePointOnlineStatus(901, 9011, false);
        // OnLineStatus comes back as a ulong, hence 0UL.
        Assert.Equal(0UL, Db.MyTable("SELECT OnLineStatus FROM t_dxh_point WHERE PointUID=901").Rows[0][0]);
        DataRow drAlarm = Alarms().Rows.Cast<DataRow>().Single();
        // Going offline opens an alarm of type 3.
        Assert.Equal(3, Convert.ToInt32(drAlarm["AlarmTypeUID"]));
        Assert.Equal("设备离线", drAlarm["AlarmReson"]);

        DAL.UpdatePointOnlineStatus(901, 9011, true);
        Assert.Equal(1UL, Db.MyTable("SELECT OnLineStatus FROM t_dxh_point WHERE PointUID=901").Rows[0][0]);
        Assert.Equal(1, Convert.ToInt32(Alarms().Rows[0]["IsReset"]));
    }

    [Fact]
    public void GetDataPointIgnoresEmptyFilters()
    {
        SeedPoints();

        Assert.Equal(2, DAL.GetDataPoint("C901").Rows.Count);
        // Empty strings filter nothing, the same as leaving the arguments out.
        Assert.Equal(2, DAL.GetDataPoint("C901", "", "").Rows.Count);
        DataRow dr = DAL.GetDataPoint("C901", "down").Rows.Cast<DataRow>().Single();
        Assert.Equal(9012, Convert.ToInt32(dr["DataPointUID"]));
        Assert.Equal("测试湖", dr["LakesName"]);
        Assert.Equal(9011, Convert.ToInt32(DAL.GetDataPoint("C901", "", "1").Rows.Cast<DataRow>().Single()["DataPointUID"]));
        // Topic and station filters apply together: up is station 1 only.
        Assert.Empty(DAL.GetDataPoint("C901", "up", "2").Rows);
        // Client IDs must match in full; a prefix finds nothing.
        Assert.Empty(DAL.GetDataPoint("C90").Rows);
    }

    [Fact]
    public void ManagementTreeAndDevices()
    {
        Db.Sql("DELETE FROM 管理信息 WHERE ID IN (9100,9101,9102)");
        Db.Sql("INSERT INTO 管理信息 (ID,名称,上级ID) VALUES (9100,'总站',0),(9101,'一分站',9100),(9102,'二分站',9100)");
        // Device 9110 has two comma-joined client IDs, type 3, heights 5 and 4, is enabled and
        // sits under node 9101.
        Db.Equip(9110, "M9110-1,M9110-2", 3, 5f, 4f, "是", 9101);

        // Children of 9100 are sorted here because the order of the returned rows is not asserted.
        Assert.Equal(new[] { "一分站", "二分站" }, DAL.GetNodes(9100).Rows.Cast<DataRow>().Select(r => r["name"]).OrderBy(n => n).ToArray());
        Assert.Equal("设备9110", DAL.GetEquips(9101).Rows.Cast<DataRow>().Single()["name"]);
        Assert.Empty(DAL.GetEquips(9102).Rows);

        // ClientId is matched by substring: one row serves both sensors of a gate.
        DataRow dr = DAL.GetEquipInfo("M9110-2").Rows.Cast<DataRow>().Single();
        Assert.Equal(9110, Convert.ToInt32(dr["ID"]));
        Assert.Equal(3, Convert.ToInt32(dr["type"]));
        Assert.Equal(4.0, Convert.ToDouble(dr["azgd2"]), 3);
        // M9110-3 is not part of "M9110-1,M9110-2", so no row matches.
        Assert.Empty(DAL.GetEquipInfo("M9110-3").Rows);
    }

    [Fact]
    public void CreateHistoryTableForEnabledDevicesOnly_AgainWithoutError()
    {
        Db.Equip(9120, "H9120", 2, 5f, 0f);
        // Device 9121 is disabled ("否"), so it should get no table.
        Db.Equip(9121, "H9121", 2, 5f, 0f, "否");
        // Dropping the 2099 table first means the table asserted below is created in this run.
        Db.Sql("DROP TABLE IF EXISTS 历史记录_009120_2099");

        // A non-numeric year creates no table and does not throw.
        DAL.CreateHistoryTable("abc");
        Assert.Empty(Tables("历史记录_009120_%"));

        DAL.CreateHistoryTable("2099");
        // A second call for the same year succeeds and leaves one table.
        DAL.CreateHistoryTable("2099");
        Assert.Equal(new[] { "历史记录_009120_2099" }, Tables("历史记录_009120_%"));
        Assert.Empty(Tables("历史记录_009121_%"));
        // The new table starts empty.
        Assert.Empty(Db.SqlTable("SELECT * FROM 历史记录_009120_2099").Rows);
    }

    static string[] Tables(string like) => Db.SqlTable("SELECT table_name FROM information_schema.tables WHERE table_schema=DATABASE() AND table_name LIKE @p0", like).Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
}
