/*
 * Hosts the MQTT endpoint that devices connect to and turns its three events into database work
 * plus a log line. Connects and disconnects mark the client's data points online or offline; each
 * published message is passed to DataExecHelper.ExecData under one shared lock. Events arrive on
 * connection threads, so AddLog moves its text to the form's thread.
 */
using System.Configuration;
using System.Data;
using DataCollectServer.DataExec;
using MQTTnet;
using MQTTnet.Server;

namespace DataCollectServer;

/// <summary>
/// 主窗体：设备连接的 MQTT 服务，日志显示数据解释结果
/// </summary>
public partial class frmMain : Form
{
    private MqttServer mqttServer;
    /// <summary>
    /// 各设备的上报在各自的连接线程上到达；ExecData 的闸站缓存（ZhaZhans）不是线程安全的，逐条解释
    /// </summary>
    private static readonly object objExecLock = new object();

    public frmMain()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Creates this year's history tables, then starts the MQTT server on the port in App.config.
    /// </summary>
    private async void frmMain_Load(object sender, EventArgs e)
    {
        // History tables come first: if creating them throws, the server is never started and
        // mqttServer stays null, which the null check in FormClosing allows for.
        try
        {
            string strYear = DateTime.Now.Year.ToString();
            DAL.CreateHistoryTable(strYear);
            AddLog("已创建" + strYear + "年历史记录表");

            // A missing or non-numeric MqttPort setting throws here, and the failure reaches the
            // log through the catch below.
            int intPort = int.Parse(ConfigurationManager.AppSettings["MqttPort"]);
            MqttServerOptions options = new MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(intPort).Build();
            mqttServer = new MqttFactory().CreateMqttServer(options);
            mqttServer.InterceptingPublishAsync += MqttServer_InterceptingPublishAsync;
            mqttServer.ClientConnectedAsync += MqttServer_ClientConnectedAsync;
            mqttServer.ClientDisconnectedAsync += MqttServer_ClientDisconnectedAsync;
            await mqttServer.StartAsync();
            AddLog("MQTT服务已启动，端口：" + intPort);
        }
        catch (Exception ex)
        {
            AddLog("MQTT服务启动失败：" + ex.Message);
        }
    }

    private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Stopping closes every open client connection, and each one is then reported as
        // disconnected, so the devices' data points are marked offline on exit.
        mqttServer?.StopAsync();
    }

    /// <summary>
    /// 设备上报数据：解释、存储，结果写入日志
    /// </summary>
    private Task MqttServer_InterceptingPublishAsync(InterceptingPublishEventArgs e)
    {
        string str;
        lock (objExecLock)
        {
            str = DataExecHelper.ExecData(e.ClientId, e.ApplicationMessage.Topic, e.ApplicationMessage.Payload);
        }
        AddLog(e.ClientId + "：" + str);
        return Task.CompletedTask;
    }

    private Task MqttServer_ClientConnectedAsync(ClientConnectedEventArgs e)
    {
        UpdateOnlineStatus(e.ClientId, true);
        AddLog(e.ClientId + "：设备上线");
        return Task.CompletedTask;
    }

    private Task MqttServer_ClientDisconnectedAsync(ClientDisconnectedEventArgs e)
    {
        UpdateOnlineStatus(e.ClientId, false);
        AddLog(e.ClientId + "：设备离线");
        return Task.CompletedTask;
    }

    /// <summary>
    /// 更新该设备所有采集点的在线状态
    /// </summary>
    private static void UpdateOnlineStatus(string vStrClientId, bool vBlnIsOnline)
    {
        foreach (DataRow dr in DAL.GetDataPoint(vStrClientId).Rows)
        {
            // Each data point row is updated with its own PointUID, so in the tests client C901
            // (points 9011 and 9012, both at point 901) writes point 901's status twice; a client
            // with no rows changes nothing.
            DAL.UpdatePointOnlineStatus(int.Parse(dr["PointUID"].ToString()), int.Parse(dr["DataPointUID"].ToString()), vBlnIsOnline);
        }
    }

    /// <summary>
    /// 写日志（在窗体线程上）
    /// </summary>
    private void AddLog(string vStrText)
    {
        if (InvokeRequired)
        {
            // BeginInvoke does not wait, so a connection thread is never held up by the form's
            // thread.
            BeginInvoke(new Action<string>(AddLog), vStrText);
            return;
        }
        txtLog.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + vStrText + Environment.NewLine);
    }
}
