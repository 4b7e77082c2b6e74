/*
 * Starts the real program on its own STA thread and waits for frmMain and the MQTT listener. It
 * then plays a device by hand: raw MQTT CONNECT, PUBLISH and DISCONNECT packets go over a
 * TcpClient, while the test polls the database and the form's log. Online status in t_dxh_point
 * follows the socket, going to 1 after CONNECT and back to 0, with an offline alarm, after the
 * disconnect. Closing the form must end Main and free the port.
 */
using System.Configuration;
using System.Data;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace DataCollectServer.Tests;

/// <summary>
/// The program as started, through Program.Main and frmMain (needs a display, Xvfb in .ci/run): a
/// device connects over TCP, publishes a frame as MQTT 3.1.1, and disconnects.
/// </summary>
public class StartTests
{
    static readonly int intPort = int.Parse(ConfigurationManager.AppSettings["MqttPort"]);

    static void Until(Func<bool> condition)
    {
        // Polls up to 100 times at 100 ms, about ten seconds, then checks once more so a timeout
        // surfaces as a plain assertion failure.
        for (int i = 0; i < 100 && !condition(); i++)
            Thread.Sleep(100);
        Assert.True(condition());
    }

    /// <summary>
    /// The unboxing cast needs the column to come back as UInt64.
    /// </summary>
    static ulong OnLine() => (ulong)Db.MyTable("SELECT OnLineStatus FROM t_dxh_point WHERE PointUID=905").Rows[0][0];

    static byte[] Packet(byte header, params byte[][] parts)
    {
        byte[] body = parts.SelectMany(p => p).ToArray();
        // The remaining length is a single byte, which MQTT allows only for bodies of up to 127
        // bytes.
        return new[] { header, (byte)body.Length }.Concat(body).ToArray();
    }

    static byte[] Str(string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value);
        // MQTT string: a two-byte big-endian length, then the UTF-8 bytes.
        return new[] { (byte)(bytes.Length >> 8), (byte)bytes.Length }.Concat(bytes).ToArray();
    }

    static byte[] Read(NetworkStream stream, int count)
    {
        byte[] buffer = new byte[count];
        // NetworkStream.Read may return fewer bytes than asked for, so this loops until count
        // bytes have arrived.
        for (int read = 0; read < count;)
            read += stream.Read(buffer, read, count - read);
        return buffer;
    }

    [Fact]
    public void DevicePublishIsStoredAndLogged_OnlineFollowsTheConnection()
    {
        Db.Equip(9005, "DEV9005", 2, 8f, 0f);
        Db.My("DELETE FROM t_dxh_point WHERE PointUID=905");
        Db.My("DELETE FROM t_dxh_point_data_set WHERE DataPointUID=9051");
        Db.My("DELETE FROM t_dxh_alarm_record WHERE DataPointUID=9051");
        Db.My("INSERT INTO t_dxh_point (PointUID,LakesUID,PointCode,OnLineStatus) VALUES (905,900,'P905',0)");
        // ON DUPLICATE KEY lets a lake row left by an earlier run stay without an error.
        Db.My("INSERT INTO t_dxh_lakes (LakesUID,LakesCode,LakesName) VALUES (900,'L900','测试湖') ON DUPLICATE KEY UPDATE LakesUID=900");
        Db.My("INSERT INTO t_dxh_point_data_set (DataPointUID,PointUID,DataPointName,ClientID) VALUES (9051,905,'水位','DEV9005')");

        // Invokes the assembly's entry point, Main, on a thread of its own; WinForms needs that
        // thread to be STA.
        Thread ui = new Thread(() => typeof(frmMain).Assembly.EntryPoint.Invoke(null, null));
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        frmMain form = null;
        Until(() => (form = Application.OpenForms.OfType<frmMain>().FirstOrDefault()) != null);
        // The text box belongs to the UI thread, so its text is read through Invoke.
        string Log() => (string)form.Invoke(new Func<string>(() => form.Controls["txtLog"].Text));
        Until(() => Log().Contains("MQTT服务已启动，端口：" + intPort));
        // On load, this year's history table was created for the device.
        Assert.Empty(Db.SqlTable($"SELECT * FROM {Db.History(9005)}").Rows);

        using (TcpClient client = new TcpClient("localhost", intPort))
        {
            NetworkStream stream = client.GetStream();
            // CONNECT: MQTT level 4, clean session, keep alive 60 s, client id.
            byte[] connect = Packet(0x10, Str("MQTT"), new byte[] { 4, 0x02, 0, 60 }, Str("DEV9005"));
            stream.Write(connect, 0, connect.Length);
            // CONNACK with no session present and return code 0, meaning accepted.
            Assert.Equal(new byte[] { 0x20, 0x02, 0x00, 0x00 }, Read(stream, 4));
            Until(() => OnLine() == 1);

            // PUBLISH QoS 1, packet id 7, then PUBACK.
            byte[] publish = Packet(0x32, Str("dtu/9005"), new byte[] { 0, 7 }, new byte[] { 0x01, 0x03, 0x02, 0x01, 0xF4, 0xB8, 0x53 });
            stream.Write(publish, 0, publish.Length);
            // PUBACK echoes packet id 7.
            Assert.Equal(new byte[] { 0x40, 0x02, 0x00, 0x07 }, Read(stream, 4));
            Until(() => Log().Contains("DEV9005：设备9005-水位：3_空高：5"));
            Assert.Equal(3.0, Convert.ToDouble(Db.SqlTable("SELECT 水位 FROM 全局状态 WHERE 设备ID=9005").Rows[0][0]), 3);

            // DISCONNECT, packet type 14 with an empty body.
            stream.Write(new byte[] { 0xE0, 0x00 }, 0, 2);
        }
        Until(() => OnLine() == 0);
        Assert.Equal("设备离线", Db.MyTable("SELECT AlarmReson FROM t_dxh_alarm_record WHERE DataPointUID=9051 AND IsReset=0").Rows[0][0]);

        // Closing the window ends Main and stops the server.
        form.Invoke(new Action(form.Close));
        Assert.True(ui.Join(10000));
        // The listener is gone, so the connection is refused.
        Assert.ThrowsAny<SocketException>(() => new TcpClient("localhost", intPort));
    }
}
