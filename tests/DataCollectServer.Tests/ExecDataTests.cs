/*
 * Drives DataExecHelper.ExecData with Modbus read-register replies built byte by byte. It checks
 * the text returned, the single 全局状态 row per device and the rows in this year's history table.
 * Each test first calls Db.Equip for its device, and most then create the year's history table
 * before sending one or two frames. The expected levels follow from the register values: 0x01F4 =
 * 500 reads as 5.00 and 0x00C8 = 200 reads as 2.00.
 */
using System.Data;
using DataCollectServer.DataExec;
using DataCollectServer.DataValidation;
using Xunit;

namespace DataCollectServer.Tests;

/// <summary>
/// A published Modbus frame through ExecData into 全局状态 and this year's history table.
/// </summary>
public class ExecDataTests
{
    /// <summary>
    /// Expects byte pairs separated by single spaces, each parsed as base 16, so "01 F4" gives 0x01
    /// then 0xF4.
    /// </summary>
    static byte[] Hex(string hex) => hex.Split(' ').Select(s => Convert.ToByte(s, 16)).ToArray();

    /// <summary>
    /// [station][0x03][byte count][data…] with its CRC, low byte first.
    /// </summary>
    static byte[] Frame(params byte[] data)
    {
        // Station 1 and function 3 are fixed, and the count byte is data.Length cast to byte, so
        // frames built here stay under 256 data bytes.
        byte[] body = new byte[] { 0x01, 0x03, (byte)data.Length }.Concat(data).ToArray();
        return body.Concat(DataCRCValidation.CRCCalc(body)).ToArray();
    }

    /// <summary>
    /// Single throws unless exactly one state row exists, so every use also asserts that the device
    /// has one row, not zero or several.
    /// </summary>
    static DataRow State(int id) => Db.SqlTable("SELECT * FROM 全局状态 WHERE 设备ID=@p0", id).Rows.Cast<DataRow>().Single();

    static DataTable History(int id) => Db.SqlTable($"SELECT * FROM {Db.History(id)}");

    static double Num(object value) => Convert.ToDouble(value);

    [Fact]
    public void PipeLevelIsInstallHeightLessAirGap_StateInsertedThenUpdated()
    {
        Db.Equip(9002, "GQ9002", 2, 8f, 0f);
        DAL.CreateHistoryTable(DateTime.Now.Year.ToString());

        // The register 0x01F4 = 500 is read as a 5.00 air gap, and 8 less 5 gives the level 3
        // expected below.
        string str = DataExecHelper.ExecData("GQ9002", "any/topic", Hex("01 03 02 01 F4 B8 53"));

        Assert.Equal("设备9002-水位：3_空高：5", str);
        DataRow dr = State(9002);
        Assert.Equal(3.0, Num(dr["水位"]), 3);
        Assert.Equal(5.0, Num(dr["空高"]), 3);
        Assert.Equal(3.0, Num(History(9002).Rows[0]["水位"]), 3);

        // 0x00C8 = 200 gives a 2.00 gap, so the level becomes 8 − 2 = 6; the state row is updated
        // in place while history gains a second row.
        DataExecHelper.ExecData("GQ9002", "any/topic", Frame(0x00, 0xC8));
        Assert.Equal(6.0, Num(State(9002)["水位"]), 3);
        Assert.Equal(2, History(9002).Rows.Count);
    }

    [Fact]
    public void WaterloggingLevelIsHundredths()
    {
        Db.Equip(9001, "ZS9001", 1, 0f, 0f);
        DAL.CreateHistoryTable(DateTime.Now.Year.ToString());

        // 0x01F4 = 500 read in hundredths gives the level 5 directly, with no height subtracted.
        Assert.Equal("设备9001-渍水水位：5", DataExecHelper.ExecData("ZS9001", "t", Frame(0x01, 0xF4)));

        Assert.Equal(5.0, Num(State(9001)["水位"]), 3);
        Assert.Equal("全部正常", State(9001)["设备状态"]);
        Assert.Single(History(9001).Rows);
    }

    [Fact]
    public void GateStoresOnceBothSensorsOfOneRowHaveReported()
    {
        Db.Equip(9003, "ZB9003-1,ZB9003-2", 3, 10f, 8f);
        DAL.CreateHistoryTable(DateTime.Now.Year.ToString());

        // 0x00C8 = 200 gives a gap of 2 against 10 for the upper sensor, so the level is 8;
        // nothing is stored until the second sensor reports.
        Assert.Equal("设备9003-闸上液位：8-空高：2", DataExecHelper.ExecData("ZB9003-1", "t", Frame(0x00, 0xC8)));
        Assert.Empty(Db.SqlTable("SELECT * FROM 全局状态 WHERE 设备ID=9003").Rows);

        // 0x012C = 300 gives a gap of 3 against 8, so the level is 5; with both sensors reported,
        // one state row and one history row appear.
        Assert.Equal("设备9003-闸下液位：5-空高：3", DataExecHelper.ExecData("ZB9003-2", "t", Frame(0x01, 0x2C)));
        DataRow dr = State(9003);
        Assert.Equal(8.0, Num(dr["闸上水位"]), 3);
        Assert.Equal(5.0, Num(dr["闸下水位"]), 3);
        Assert.Equal("正常", dr["闸上水位状态"]);
        // The history insert gets the same parameters as the state write.
        Assert.Equal(5.0, Num(History(9003).Rows.Cast<DataRow>().Single()["闸下水位"]), 3);
    }

    [Fact]
    public void Pipe2ReadsTwoBigEndianFloats()
    {
        Db.Equip(9007, "GQ9007", 7, 0f, 0f);
        DAL.CreateHistoryTable(DateTime.Now.Year.ToString());

        // 40 20 00 00 = 2.5 at bytes 3–6, 3F C0 00 00 = 1.5 at bytes 7–10.
        string str = DataExecHelper.ExecData("GQ9007", "t", Frame(0x40, 0x20, 0x00, 0x00, 0x3F, 0xC0, 0x00, 0x00));

        Assert.Equal("设备9007-水位：2.5_空高：1.5", str);
        Assert.Equal(2.5, Num(State(9007)["水位"]), 3);
        Assert.Equal(1.5, Num(State(9007)["空高"]), 3);
    }

    [Fact]
    public void RefusesBadCrcUnknownClientAndUnknownType()
    {
        Db.Equip(9009, "UK9009", 9, 0f, 0f);

        // Differs from the valid frame of the first test only in its last CRC byte.
        Assert.Equal("数据校验失败！", DataExecHelper.ExecData("GQ9002", "t", Hex("01 03 02 01 F4 B8 54")));
        Assert.Equal("非系统设备数据！", DataExecHelper.ExecData("NOSUCH-CLIENT", "t", Frame(0x01, 0xF4)));
        // The client id is known but its type 9 is not handled, and no state row is written for
        // it.
        Assert.Equal("未知设备类型！", DataExecHelper.ExecData("UK9009", "t", Frame(0x01, 0xF4)));
        Assert.Empty(Db.SqlTable("SELECT * FROM 全局状态 WHERE 设备ID=9009").Rows);
    }
}
