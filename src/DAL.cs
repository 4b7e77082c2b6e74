using System;
using System.Collections;
using System.Linq;

using Microsoft.Data.SqlClient;
using System.Data;
using MySql.Data.MySqlClient;
using DataCollectServer.Model;
using System.Configuration;

namespace DataCollectServer
{
    /// <summary>
    /// Static methods with no shared state. Each call reads the connection string from
    /// configuration again and opens no transaction of its own, so a failure partway through a
    /// method that runs several statements leaves the statements already run in place.
    /// </summary>
    public class DAL
    {


        /// <summary>
        /// Returns the data-setting rows of one client, joined to their point and lake, optionally
        /// narrowed by topic and station address; an empty topic or address adds no filter. The
        /// WHERE text comes from GetWhere and the parameters from GetMySqlParameters, which test
        /// the same IsNullOrEmpty conditions so that every placeholder has a parameter. Example:
        /// client "C1", topic "" and station "01" give a ClientID and a StationAddress condition
        /// and two parameters. After an exception the DataTable created first is returned, so a
        /// failure looks the same as no match.
        /// </summary>
        public static DataTable GetDataPoint(string vStrClientId, string vStrTopic = "", string vStrStationAddress = "")
        {
            DataTable dataTable = new DataTable();
            try
            {
                // The FROM clause ends in a space, and GetWhere's text starts with one, so the
                // concatenated query stays valid SQL.
                string sql = @"SELECT
                                    t_dxh_lakes.LakesCode,
                                    t_dxh_lakes.LakesName,
                                    t_dxh_point.PointCode,
                                    t_dxh_point.PointUID,
                                    t_dxh_point_data_set.DataPointName,
                                    t_dxh_point_data_set.DataPointUID,
                                    t_dxh_point_data_set.StartAddress,
                                    t_dxh_point_data_set.ReadLength,

                                    t_dxh_point_data_set.DataAddress,
                                    t_dxh_point_data_set.DataLength,
                                    t_dxh_point_data_set.DataTyype,
                                    t_dxh_point_data_set.AnalyFunction
                                    FROM
                                    t_dxh_point
                                    INNER JOIN t_dxh_point_data_set ON t_dxh_point.PointUID = t_dxh_point_data_set.PointUID
                                    INNER JOIN t_dxh_lakes ON t_dxh_lakes.LakesUID = t_dxh_point.LakesUID ";
                string strWhere = GetWhere(vStrClientId, vStrTopic, vStrStationAddress);


                MySql.Data.MySqlClient.MySqlParameter[] parameters = GetMySqlParameters(vStrClientId, vStrTopic, vStrStationAddress);
                dataTable = MySqlHelper.GetDataTable(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, sql + strWhere, parameters);
            }
            catch (Exception)
            {
            }

            return dataTable;
        }


        /// <summary>
        /// Lists the alarm rules of one data point, each with the operator and name of its alarm
        /// type and the threshold in AlarmValue. The LEFT JOIN keeps a rule whose AlarmType matches
        /// no row in t_dxh_alarm_type; its AlarmTypeOperator is then DBNull, which SavePointValue
        /// turns into an empty string when it builds the rule's expression.
        /// </summary>
        public static DataTable GetPointAlarmSet(int dataPointUID)
        {
            DataTable dataTable = new DataTable();
            try
            {
                string sql = @"SELECT
                                    t_dxh_point_alarm_set.DataPointUID,
                                    t_dxh_alarm_type.AlarmTypeName,
                                    t_dxh_alarm_type.AlarmTypeOperator,
                                    t_dxh_point_alarm_set.AlarmValue,
                                    t_dxh_alarm_type.AlarmTypeUID
                                    FROM
                                    t_dxh_point_alarm_set
                                    LEFT JOIN t_dxh_alarm_type ON t_dxh_point_alarm_set.AlarmType = t_dxh_alarm_type.AlarmTypeUID
                                    WHERE
                                    t_dxh_point_alarm_set.DataPointUID = @DataPointUID";
                // The point id is bound as an Int32 parameter, and the SQL text names it as
                // @DataPointUID.
                MySql.Data.MySqlClient.MySqlParameter[] parameters ={
                    new MySql.Data.MySqlClient.MySqlParameter("@DataPointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=dataPointUID},

                };
                dataTable = MySqlHelper.GetDataTable(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, sql, parameters);
            }
            catch (Exception)
            {
            }

            return dataTable;
        }


        /// <summary>
        /// 采集点数值存储
        /// </summary>
        /// <param name="vIntDataPointUID"></param>
        /// <param name="vObjValue"></param>
        public static void SavePointValue(int vIntDataPointUID, object vObjValue)
        {


            // The steps run in a fixed order: the latest value is upserted, a history row is
            // always inserted, and then the optional alarm check runs. Because of that order,
            // every call adds one row to t_dxh_point_value_record even when the value has not
            // changed. vObjValue is bound as a MySQL Float in each of the three writes and is
            // turned into text for the alarm expressions. An exception ends the method silently
            // and leaves the earlier writes in place.
            try
            {
                //采集点是否已经存在
                string strSql = @"SELECT PointVaueUID FROM t_dxh_point_value WHERE DataPointUID=@PointUID";

                MySql.Data.MySqlClient.MySqlParameter[] parameters ={
                    new MySql.Data.MySqlClient.MySqlParameter("@PointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntDataPointUID}
                };
                DataTable dt = MySqlHelper.GetDataTable(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strSql, parameters);

                // A null result or an empty table leads to the insert branch. When rows exist,
                // only the PointVaueUID of the first row is used for the update.
                if (dt != null && dt.Rows.Count > 0)
                {
                    string strUpdateSql = @"UPDATE t_dxh_point_value SET ValueTime=NOW(),PointValue=@PointValue WHERE PointVaueUID=@PointValueUID";

                    MySql.Data.MySqlClient.MySqlParameter[] prs = {
                        new MySql.Data.MySqlClient.MySqlParameter("@PointValueUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=dt.Rows[0]["PointVaueUID"]},
                        new MySql.Data.MySqlClient.MySqlParameter("@PointValue",MySql.Data.MySqlClient.MySqlDbType.Float){Value=vObjValue}
                    };
                    MySqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strUpdateSql, prs);
                }
                else
                {
                    // ON DUPLICATE KEY UPDATE makes this insert act as an update when it collides
                    // with a unique key of t_dxh_point_value. A row added by another call between
                    // the SELECT above and this statement then does not make the insert fail,
                    // provided the table has such a key.
                    string strUpdateSql = @"INSERT INTO t_dxh_point_value (DataPointUID,ValueTime,PointValue) VALUES(@PointUID,NOW(),@PointValue) ON DUPLICATE KEY UPDATE ValueTime=NOW(),PointValue=@PointValue";

                    MySql.Data.MySqlClient.MySqlParameter[] prs = {
                        new MySql.Data.MySqlClient.MySqlParameter("@PointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntDataPointUID},
                        new MySql.Data.MySqlClient.MySqlParameter("@PointValue",MySql.Data.MySqlClient.MySqlDbType.Float){Value=vObjValue}
                    };
                    MySqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strUpdateSql, prs);
                }
                // The history row is written after either branch and takes its own NOW(), so its
                // ValueTime comes from a separate statement from the latest-value row.
                string strRecordSql = @"INSERT INTO t_dxh_point_value_record(DataPointUID,ValueTime,PointValue)VALUES(@PointUID,NOW(),@PointValue)";
                MySql.Data.MySqlClient.MySqlParameter[] prsRecord = {
                    new MySql.Data.MySqlClient.MySqlParameter("@PointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntDataPointUID},
                    new MySql.Data.MySqlClient.MySqlParameter("@PointValue",MySql.Data.MySqlClient.MySqlDbType.Float){Value=vObjValue}
                };
                MySqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strRecordSql, prsRecord);

                // Alarm checking runs only when the IsAlarm setting equals "true" in any letter
                // case. If the setting is absent, ToLower throws, the catch swallows the
                // exception, and the value and history writes above have already been made.
                if (System.Configuration.ConfigurationManager.AppSettings["IsAlarm"].ToLower() == "true")
                {
                    DataTable dtPointAlarm = GetPointAlarmSet(vIntDataPointUID);
                    // A point with no alarm rules neither opens nor closes an alarm, so any open
                    // alarm it has stays open.
                    if(dtPointAlarm != null && dtPointAlarm.Rows.Count > 0)
                    {
                        // Every rule is evaluated, not just until the first match. When several
                        // rules match, the operator and threshold of the last matching row in
                        // table order form the alarm reason.
                        bool blnAlarmFlg = false;
                        string strOperator = "";
                        string strAlarmValue = "";
                        foreach (DataRow dRow in dtPointAlarm.Rows)
                        {
                            string vOperator = dRow["AlarmTypeOperator"].ToString();
                            string vExpression = dRow["AlarmValue"].ToString();
                            // The expression is the value's string form, the rule's operator and
                            // its threshold joined together. For 12.5 with ">" and 10 it is
                            // "12.5>10", which LogicEx evaluates to true. A rule with no operator
                            // gives "12.510", which Compute evaluates to a number and not a
                            // boolean, so LogicEx returns false and the rule never fires.
                            bool flag = LogicEx(vObjValue.ToString() + vOperator + vExpression);
                            if (flag)
                            {
                                strOperator = vOperator;
                                strAlarmValue = vExpression;
                                blnAlarmFlg = true;
                            }
                        }
                        // A match asks for an alarm of type 1 with a reason such as ">10", which
                        // InsertAlarmRecord skips if the point already has an open alarm. No match
                        // closes every open alarm of the point, including an offline alarm opened
                        // by UpdatePointOnlineStatus, because ResetAlarm does not filter by type.
                        if (blnAlarmFlg)
                        {
                            InsertAlarmRecord(vIntDataPointUID, 1,vObjValue, strOperator+strAlarmValue);
                        }
                        else
                        {
                            ResetAlarm(vIntDataPointUID);
                        }

                    }
                }
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// 插入报警日志
        /// </summary>
        /// <param name="vIntPointUID"></param>
        /// <param name="vIntAlarmTypeUID"></param>
        /// <param name="vObjValue"></param>
        public static void InsertAlarmRecord(int vIntPointUID,int vIntAlarmTypeUID,object vObjValue,string vStrAlarmReson)
        {
            // Adds an alarm only when the data point has no record with IsReset=0, so through this
            // method a point has at most one open alarm of any type. While a value alarm (type 1)
            // is open, an offline alarm (type 3) for the same point is not recorded, and the
            // reverse holds as well.
            try
            {
                //判断该数据点是否已经生成报警记录且没有恢复
                string strSql = @"SELECT Count(0) FROM t_dxh_alarm_record WHERE DataPointUID=@DataPointUID AND IsReset=0";
                MySql.Data.MySqlClient.MySqlParameter[] parameters ={
                    new MySql.Data.MySqlClient.MySqlParameter("@DataPointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntPointUID}

                };
                DataTable dt = MySqlHelper.GetDataTable(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strSql, parameters);
                // COUNT without GROUP BY always yields one row, so the check and the insert both
                // sit inside this block. A null result from the helper skips the insert
                // altogether.
                if(dt != null && dt.Rows.Count > 0)
                {
                    // The count is read through its string form and parsed; any value above 0
                    // means an open alarm exists, and the method returns without writing.
                    int BaoJingGeShu = int.Parse(dt.Rows[0][0].ToString());//未恢复的报警个数
                    if (BaoJingGeShu > 0)
                    {
                        return;
                    }
                    //记录一条报警日志
                    string strAlarmSql = @"INSERT INTO `netcoredev`.`t_dxh_alarm_record`( `DataPointUID`, `AlarmTypeUID`, `AlarmValue`, `AlarmTime`, `AlarmReson`) 
                                    VALUES ( @DataPointUID, @AlarmTypeUID, @AlarmValue,now(), @AlarmReson);";
                    // Here vObjValue is bound as Decimal, while SavePointValue binds the same
                    // value as Float. vIntAlarmTypeUID is stored as given, with no check against
                    // t_dxh_alarm_type.
                    MySql.Data.MySqlClient.MySqlParameter[] paras ={
                    new MySql.Data.MySqlClient.MySqlParameter("@DataPointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntPointUID},
                    new MySql.Data.MySqlClient.MySqlParameter("@AlarmTypeUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntAlarmTypeUID},
                    new MySql.Data.MySqlClient.MySqlParameter("@AlarmValue",MySql.Data.MySqlClient.MySqlDbType.Decimal){Value=vObjValue},
                    new MySql.Data.MySqlClient.MySqlParameter("@AlarmReson",MySql.Data.MySqlClient.MySqlDbType.VarChar,200){Value=vStrAlarmReson}
                };
                    MySqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strAlarmSql, paras);
                }


            }
            catch
            {
            }

        }

        /// <summary>
        /// Closes every open alarm of the data point at once by setting IsReset=1 and stamping
        /// ResetTime. Rows that are already reset are not touched, so calling it when nothing is
        /// open changes no rows.
        /// </summary>
        public static void ResetAlarm(int vIntDataPointUID)
        {
            try
            {
                //更新报警记录
                string strSql = @"UPDATE t_dxh_alarm_record SET IsReset=1,ResetTime=NOW() WHERE DataPointUID=@DataPointUID AND IsReset=0";

                MySql.Data.MySqlClient.MySqlParameter[] parameters ={
                    new MySql.Data.MySqlClient.MySqlParameter("@DataPointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntDataPointUID},

                };
                MySqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strSql, parameters);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// First writes the station's online flag by PointUID. Then, when alarms are enabled and
        /// vIntDataPointUID is positive, it ties the alarm state to that flag: offline opens an
        /// alarm and online closes them. A vIntDataPointUID of 0 or less updates only the flag. The
        /// flag is written before the IsAlarm setting is read, so it is kept even when a missing
        /// setting makes the rest throw.
        /// </summary>
        public static void UpdatePointOnlineStatus(int vIntPointUID,int vIntDataPointUID,bool vBlnIsOnline)
        {
            try
            {
                //更新站点离线状态
                string strSql = @"UPDATE t_dxh_point SET OnLineStatus=@OnlineStatus WHERE PointUID=@PointUID";

                // The bool is bound as a MySQL Bit parameter for the OnLineStatus column.
                MySql.Data.MySqlClient.MySqlParameter[] parameters ={
                    new MySql.Data.MySqlClient.MySqlParameter("@OnlineStatus",MySql.Data.MySqlClient.MySqlDbType.Bit){Value=vBlnIsOnline},
                    new MySql.Data.MySqlClient.MySqlParameter("@PointUID",MySql.Data.MySqlClient.MySqlDbType.Int32){Value=vIntPointUID}

                };
                MySqlHelper.ExecuteNonQuery(ConfigurationManager.ConnectionStrings["DatabaseConnStr"].ToString(), CommandType.Text, strSql, parameters);
                //插入报警记录
                if (System.Configuration.ConfigurationManager.AppSettings["IsAlarm"].ToLower() == "true")
                {
                    if(vIntDataPointUID > 0)
                    {
                        if (!vBlnIsOnline)
                        {
                            // The offline alarm uses type 3, a value of 0 and a fixed reason
                            // string. It is dropped by InsertAlarmRecord if a value alarm of this
                            // point is still open.
                            InsertAlarmRecord(vIntDataPointUID, 3, 0, "设备离线");
                        }
                        else
                        {
                            // Coming back online closes value alarms together with the offline
                            // alarm, since ResetAlarm closes every open record of the data point.
                            ResetAlarm(vIntDataPointUID);
                        }

                    }
                 
                }
                
            }
            catch (Exception)
            {
            }
        }



    

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="vStrClientID"></param>
        /// <returns></returns>
        public static DataTable GetEquipInfo(string vStrClientID)
        {
            // Finds equipment in 设备信息 whose ClientId contains vStrClientID anywhere. The pattern
            // is built in SQL by adding '%' on both sides of the parameter, so "12" also matches
            // "A123", and any % or _ inside the id acts as a wildcard. Only the first result table
            // is read. After an exception the empty DataTable created here is returned.
            DataTable dataTable = new DataTable();
            try
            {
                string strsql = @"SELECT ID,名称 as name,ClientId,设备类型 as type,安装高度1 as azgd1,安装高度2 as azgd2 from 设备信息 WHERE ClientId like '%'+ @ClientId + '%'";
                SqlParameter[] parameters =
                        {
                        new SqlParameter("@ClientId",SqlDbType.VarChar){Value=vStrClientID},
                };
                dataTable = claSqlConnDB.ExecuteDataset(claSqlConnDB.gStrConnDefault, CommandType.Text, strsql, parameters).Tables[0];
                return dataTable;
            }
            catch (Exception)
            {
            }
            return dataTable;
        }

        /// <summary>
        /// 查询节点
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public static DataTable GetNodes(int parentId)
        {
            // Returns the id and name of the 管理信息 rows whose 上级ID equals parentId. This gives one
            // level only; rows further down the tree are not included.
            DataTable dataTable = new DataTable();
            try
            {
                string strsql = @"SELECT ID,名称 as name from 管理信息 WHERE 上级ID=@parentID";
                SqlParameter[] parameters =
                        {
                        new SqlParameter("@parentID",SqlDbType.Int){Value=parentId},
                };
                dataTable = claSqlConnDB.ExecuteDataset(claSqlConnDB.gStrConnDefault, CommandType.Text, strsql, parameters).Tables[0];
                return dataTable;
            }
            catch (Exception)
            {
            }
            return dataTable;
        }



        /// <summary>
        /// 查询设备
        /// </summary>
        /// <param name="manageId"></param>
        /// <returns></returns>
        public static DataTable GetEquips(int manageId)
        {
            // Lists the id and name of each 设备信息 row whose 管理ID equals manageId exactly. An id
            // with no equipment gives an empty table, just as an error does.
            DataTable dataTable = new DataTable();
            try
            {
                string strsql = @"SELECT ID,名称 as name from 设备信息 WHERE 管理ID=@manageId";
                SqlParameter[] parameters =
                        {
                        new SqlParameter("@manageId",SqlDbType.Int){Value=manageId},
                };
                dataTable = claSqlConnDB.ExecuteDataset(claSqlConnDB.gStrConnDefault, CommandType.Text, strsql, parameters).Tables[0];
                return dataTable;
            }
            catch (Exception)
            {
            }
            return dataTable;
        }

        /// <summary>
        /// 采集值
        /// </summary>
        public static void GQSBCollectValue(int EquipId, DateTime CollectTime, string EquipStatus, string ConnectionStatus, string SJLY, float SW, float XHZL, float DCDY, float KG,
            string SWDXBJ, string SWSXBJ, string SWXXBJ, string DCDYDBJ, string DCDYGDBJ, string XM, string SWZT, string DCDYZT)
        {
            // Stores one reading in two places: an upsert of the equipment's 全局状态 row keyed by
            // 设备ID, then an insert into its yearly history table. The two statements run
            // separately. If the history insert fails, for example because that year's table has
            // not been created, the current-state row is already updated and the error is
            // swallowed.
            try
            {

                // IF EXISTS chooses the branch in a single batch. The update overwrites every
                // listed column. The insert sets id to one more than the largest ID already in
                // 全局状态, because the value is not supplied from the caller.
                string strsql = @"IF EXISTS (SELECT 1 FROM 全局状态 WHERE 设备ID=@EquipId)
                                        BEGIN
                                            UPDATE 全局状态 
				                            SET 采集时间=@CollectTime, [记录时间]=@mDtmTime,[设备状态]=@EquipStatus,[通讯状态]=@ConnectionStatus,
						                            [数据来源]=@SJLY,[水位]=@SW,[信号质量]=@XHZL,[电池电压]=@DCDY,[空高]=@KG,
                                                    水位断线报警=@SWDXBJ,[水位上限报警]=@SWSXBJ,[水位下限报警]=@SWXXBJ,
                                                    [电池电压低报警]=@DCDYDBJ,[电池电压过低报警]=@DCDYGDBJ,
						                            [箱门]=@XM,[水位状态]=@SWZT,[电池电压状态]=@DCDYZT
				                            WHERE 设备ID=@EquipId;
                                        END
                                       ELSE
                                        BEGIN
                                            INSERT INTO [全局状态] ([id],[设备ID],[采集时间],[记录时间],[设备状态],[通讯状态],[数据来源],[水位],[信号质量],
										        [电池电压],[空高],[水位断线报警],[水位上限报警],[水位下限报警],[电池电压低报警],[电池电压过低报警],[箱门],[水位状态],
										        [电池电压状态])
				                            VALUES ((SELECT MAX(ID)+1 FROM 全局状态),@EquipId,@CollectTime,@mDtmTime,@EquipStatus,@ConnectionStatus,@SJLY,@SW,@XHZL,
										            @DCDY,@KG,@SWDXBJ,@SWSXBJ,@SWXXBJ,@DCDYDBJ,@DCDYGDBJ,@XM,@SWZT,
										            @DCDYZT);
                                        END";
                // @mDtmTime takes DateTime.Now when this array is built, and the history array
                // below reads the clock again. The 记录时间 of the two rows can therefore differ
                // slightly.
                SqlParameter[] parameters =
                {
                        new SqlParameter("@EquipId",SqlDbType.Int){Value=EquipId},
                        new SqlParameter("@CollectTime",SqlDbType.DateTime){Value=CollectTime},
                        new SqlParameter("@mDtmTime",SqlDbType.DateTime){Value=DateTime.Now},
                        new SqlParameter("@EquipStatus",SqlDbType.VarChar){Value=EquipStatus},
                        new SqlParameter("@ConnectionStatus",SqlDbType.VarChar){Value=ConnectionStatus},
                        new SqlParameter("@SJLY",SqlDbType.VarChar){Value=SJLY},
                        new SqlParameter("@SW",SqlDbType.Float){Value=SW},
                        new SqlParameter("@XHZL",SqlDbType.Float){Value=XHZL},
                        new SqlParameter("@DCDY",SqlDbType.Float){Value=DCDY},
                        new SqlParameter("@KG",SqlDbType.Float){Value=KG},
                        new SqlParameter("@SWDXBJ",SqlDbType.VarChar){Value=SWDXBJ},
                        new SqlParameter("@SWSXBJ",SqlDbType.VarChar){Value=SWSXBJ},
                        new SqlParameter("@SWXXBJ",SqlDbType.VarChar){Value=SWXXBJ},
                        new SqlParameter("@DCDYDBJ",SqlDbType.VarChar){Value=DCDYDBJ},
                        new SqlParameter("@DCDYGDBJ",SqlDbType.VarChar){Value=DCDYGDBJ},
                        new SqlParameter("@XM",SqlDbType.VarChar){Value=XM},
                        new SqlParameter("@SWZT",SqlDbType.VarChar){Value=SWZT},
                        new SqlParameter("@DCDYZT",SqlDbType.VarChar){Value=DCDYZT}
                };

                claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, strsql, parameters);//当前状态表


                // The name is 历史记录_, then the equipment id padded with zeros to six digits, then _
                // and the year of the server clock, not the year of CollectTime. Equipment 42
                // writes to 历史记录_000042_ followed by the current year, and ids longer than six
                // digits are kept whole. A reading collected before a year change but stored after
                // it goes into the new year's table. The name is placed into the SQL text because
                // identifiers cannot be passed as parameters.
                string strHistoryName = "历史记录_" + EquipId.ToString().PadLeft(6, '0') + "_" + DateTime.Now.Year.ToString();
                string strsqlHistory = $@"INSERT INTO {strHistoryName} ([设备ID],[采集时间],[记录时间],[设备状态],[通讯状态],[数据来源],[水位],[信号质量],
										        [电池电压],[空高],[水位断线报警],[水位上限报警],[水位下限报警],[电池电压低报警],[电池电压过低报警],[箱门],[水位状态],
										        [电池电压状态])
				                            VALUES (@EquipId,@CollectTime,@mDtmTime,@EquipStatus,@ConnectionStatus,@SJLY,@SW,@XHZL,
										                            @DCDY,@KG,@SWDXBJ,@SWSXBJ,@SWXXBJ,@DCDYDBJ,@DCDYGDBJ,@XM,@SWZT,
										                            @DCDYZT);";
                SqlParameter[] Parameters =
                {
                        new SqlParameter("@EquipId",SqlDbType.Int){Value=EquipId},
                        new SqlParameter("@CollectTime",SqlDbType.DateTime){Value=CollectTime},
                        new SqlParameter("@mDtmTime",SqlDbType.DateTime){Value=DateTime.Now},
                        new SqlParameter("@EquipStatus",SqlDbType.VarChar){Value=EquipStatus},
                        new SqlParameter("@ConnectionStatus",SqlDbType.VarChar){Value=ConnectionStatus},
                        new SqlParameter("@SJLY",SqlDbType.VarChar){Value=SJLY},
                        new SqlParameter("@SW",SqlDbType.Float){Value=SW},
                        new SqlParameter("@XHZL",SqlDbType.Float){Value=XHZL},
                        new SqlParameter("@DCDY",SqlDbType.Float){Value=DCDY},
                        new SqlParameter("@KG",SqlDbType.Float){Value=KG},
                        new SqlParameter("@SWDXBJ",SqlDbType.VarChar){Value=SWDXBJ},
                        new SqlParameter("@SWSXBJ",SqlDbType.VarChar){Value=SWSXBJ},
                        new SqlParameter("@SWXXBJ",SqlDbType.VarChar){Value=SWXXBJ},
                        new SqlParameter("@DCDYDBJ",SqlDbType.VarChar){Value=DCDYDBJ},
                        new SqlParameter("@DCDYGDBJ",SqlDbType.VarChar){Value=DCDYGDBJ},
                        new SqlParameter("@XM",SqlDbType.VarChar){Value=XM},
                        new SqlParameter("@SWZT",SqlDbType.VarChar){Value=SWZT},
                        new SqlParameter("@DCDYZT",SqlDbType.VarChar){Value=DCDYZT}
                };

                claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, strsqlHistory, Parameters);//历史记录表
            }
            catch (Exception e)
            {

            }
        }


        /// <summary>
        /// Follows the same two-step store as GQSBCollectValue for a different column set. SW
        /// arrives as a double, there is no KG column, and 电池电压下限报警 and 电池电压下下限报警 replace the two
        /// low-voltage alarm columns used there. Columns this method does not list keep their old
        /// values on update and get their default or NULL on insert.
        /// </summary>
        public static void DLZSCollectValue(int EquipId, DateTime CollectTime, string EquipStatus, string ConnectionStatus, string SJLY, double SW, float XHZL, float DCDY,
            string SWDXBJ, string SWSXBJ, string SWXXBJ, string XM, string SWZT, string DCDYZT,string DCDYXXBJ,string DCDYXXXBJ)
        {
            try
            {

                string strsql = @"IF EXISTS (SELECT 1 FROM 全局状态 WHERE 设备ID=@EquipId)
                                        BEGIN
                                            UPDATE 全局状态 
				                            SET 采集时间=@CollectTime, [记录时间]=@mDtmTime,[设备状态]=@EquipStatus,[通讯状态]=@ConnectionStatus,
						                            [数据来源]=@SJLY,[水位]=@SW,[信号质量]=@XHZL,[电池电压]=@DCDY,
                                                    水位断线报警=@SWDXBJ,[水位上限报警]=@SWSXBJ,[水位下限报警]=@SWXXBJ,
						                            [箱门]=@XM,[水位状态]=@SWZT,[电池电压状态]=@DCDYZT,[电池电压下限报警]=@DCDYXXBJ,[电池电压下下限报警]=@DCDYXXXBJ
				                            WHERE 设备ID=@EquipId;
                                        END
                                       ELSE
                                        BEGIN
                                            INSERT INTO [全局状态] ([id],[设备ID],[采集时间],[记录时间],[设备状态],[通讯状态],[数据来源],[水位],[信号质量],
										        [电池电压],[水位断线报警],[水位上限报警],[水位下限报警],[箱门],[水位状态],
										        [电池电压状态],[电池电压下限报警],[电池电压下下限报警])
				                            VALUES ((SELECT MAX(ID)+1 FROM 全局状态),@EquipId,@CollectTime,@mDtmTime,@EquipStatus,@ConnectionStatus,@SJLY,@SW,@XHZL,
										            @DCDY,@SWDXBJ,@SWSXBJ,@SWXXBJ,@XM,@SWZT,
										            @DCDYZT,@DCDYXXBJ,@DCDYXXXBJ);
                                        END";
                // SqlDbType.Float is SQL Server's 8-byte float, so the double SW is sent without
                // loss, and the float arguments are widened to it.
                SqlParameter[] parameters =
                {
                        new SqlParameter("@EquipId",SqlDbType.Int){Value=EquipId},
                        new SqlParameter("@CollectTime",SqlDbType.DateTime){Value=CollectTime},
                        new SqlParameter("@mDtmTime",SqlDbType.DateTime){Value=DateTime.Now},
                        new SqlParameter("@EquipStatus",SqlDbType.VarChar){Value=EquipStatus},
                        new SqlParameter("@ConnectionStatus",SqlDbType.VarChar){Value=ConnectionStatus},
                        new SqlParameter("@SJLY",SqlDbType.VarChar){Value=SJLY},
                        new SqlParameter("@SW",SqlDbType.Float){Value=SW},
                        new SqlParameter("@XHZL",SqlDbType.Float){Value=XHZL},
                        new SqlParameter("@DCDY",SqlDbType.Float){Value=DCDY},
                        new SqlParameter("@SWDXBJ",SqlDbType.VarChar){Value=SWDXBJ},
                        new SqlParameter("@SWSXBJ",SqlDbType.VarChar){Value=SWSXBJ},
                        new SqlParameter("@SWXXBJ",SqlDbType.VarChar){Value=SWXXBJ},
                        new SqlParameter("@XM",SqlDbType.VarChar){Value=XM},
                        new SqlParameter("@SWZT",SqlDbType.VarChar){Value=SWZT},
                        new SqlParameter("@DCDYZT",SqlDbType.VarChar){Value=DCDYZT},
                        new SqlParameter("@DCDYXXBJ",SqlDbType.VarChar){Value=DCDYXXBJ},
                        new SqlParameter("@DCDYXXXBJ",SqlDbType.VarChar){Value=DCDYXXXBJ}
                };

                claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, strsql, parameters);//当前状态表


                // The same naming rule as in GQSBCollectValue applies, so both methods write to
                // the same yearly table for a given equipment id. Each column listed here must
                // exist in the table that CreateHistoryTable copied from 历史记录模板.
                string strHistoryName = "历史记录_" + EquipId.ToString().PadLeft(6, '0') + "_" + DateTime.Now.Year.ToString();
                string strsqlHistory = $@"INSERT INTO {strHistoryName} ([设备ID],[采集时间],[记录时间],[设备状态],[通讯状态],[数据来源],[水位],[信号质量],
										        [电池电压],[水位断线报警],[水位上限报警],[水位下限报警],[箱门],[水位状态],
										        [电池电压状态],[电池电压下限报警],[电池电压下下限报警])
				                            VALUES (@EquipId,@CollectTime,@mDtmTime,@EquipStatus,@ConnectionStatus,@SJLY,@SW,@XHZL,
										                            @DCDY,@SWDXBJ,@SWSXBJ,@SWXXBJ,@XM,@SWZT,
										                            @DCDYZT,@DCDYXXBJ,@DCDYXXXBJ);";
                SqlParameter[] Parameters =
                {
                        new SqlParameter("@EquipId",SqlDbType.Int){Value=EquipId},
                        new SqlParameter("@CollectTime",SqlDbType.DateTime){Value=CollectTime},
                        new SqlParameter("@mDtmTime",SqlDbType.DateTime){Value=DateTime.Now},
                        new SqlParameter("@EquipStatus",SqlDbType.VarChar){Value=EquipStatus},
                        new SqlParameter("@ConnectionStatus",SqlDbType.VarChar){Value=ConnectionStatus},
                        new SqlParameter("@SJLY",SqlDbType.VarChar){Value=SJLY},
                        new SqlParameter("@SW",SqlDbType.Float){Value=SW},
                        new SqlParameter("@XHZL",SqlDbType.Float){Value=XHZL},
                        new SqlParameter("@DCDY",SqlDbType.Float){Value=DCDY},
                        new SqlParameter("@SWDXBJ",SqlDbType.VarChar){Value=SWDXBJ},
                        new SqlParameter("@SWSXBJ",SqlDbType.VarChar){Value=SWSXBJ},
                        new SqlParameter("@SWXXBJ",SqlDbType.VarChar){Value=SWXXBJ},
                        new SqlParameter("@XM",SqlDbType.VarChar){Value=XM},
                        new SqlParameter("@SWZT",SqlDbType.VarChar){Value=SWZT},
                        new SqlParameter("@DCDYZT",SqlDbType.VarChar){Value=DCDYZT},
                        new SqlParameter("@DCDYXXBJ",SqlDbType.VarChar){Value=DCDYXXBJ},
                        new SqlParameter("@DCDYXXXBJ",SqlDbType.VarChar){Value=DCDYXXXBJ}

                };

                claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, strsqlHistory, Parameters);//历史记录表
            }
            catch (Exception e)
            {

            }
        }


        /// <summary>
        /// 闸站数据存储
        /// </summary>
        /// <param name="zhaZhan"></param>
        public static void ZhaZhanCollectValue(MdlZhaZhan zhaZhan)
        {
            try
            {
                DateTime date;
                // When ZXCJSJ equals the fixed time parsed here, it is treated as unset and ZSCJSJ
                // supplies the collect time. Any other ZXCJSJ is used as it is, even when it is
                // earlier than ZSCJSJ.
                if (zhaZhan.ZXCJSJ == DateTime.Parse("1900-01-01 00:00:00"))
                {
                    date = zhaZhan.ZSCJSJ;
                }
                else
                {
                    date = zhaZhan.ZXCJSJ;
                }
                //实时表
                SqlParameter[] parameters ={
                        new SqlParameter("@EquipId",SqlDbType.Int){Value=zhaZhan.EquipId},
                        new SqlParameter("@CollectTime",SqlDbType.DateTime){Value=date},
                        new SqlParameter("@mDtmTime",SqlDbType.DateTime){Value=DateTime.Now},
                        new SqlParameter("@EquipStatus",SqlDbType.VarChar){Value="正常"},
                        new SqlParameter("@ConnectionStatus",SqlDbType.VarChar){Value="正常"},
                        new SqlParameter("@SJLY",SqlDbType.VarChar){Value="定时存储"},
                        new SqlParameter("@ZSSW",SqlDbType.Float){Value=zhaZhan.ZSSW},
                        new SqlParameter("@ZSKG",SqlDbType.Float){Value=zhaZhan.ZSKG},
                        new SqlParameter("@ZXSW",SqlDbType.Float){Value=zhaZhan.ZXSW},
                        new SqlParameter("@ZXKG",SqlDbType.Float){Value=zhaZhan.ZXKG},
                        new SqlParameter("@ZSXHZL",SqlDbType.Float){Value=zhaZhan.ZSXHZL},
                        new SqlParameter("@ZXXHZL",SqlDbType.Float){Value=zhaZhan.ZXXHZL},
                        new SqlParameter("@ZSDCDY",SqlDbType.Float){Value=zhaZhan.ZSDCDY},
                        new SqlParameter("@ZXDCDY",SqlDbType.Float){Value=zhaZhan.ZXDCDY},
                        new SqlParameter("@ZSSWDXBJ",SqlDbType.VarChar){Value=zhaZhan.ZSSWDXBJ},
                        new SqlParameter("@ZSSWSXBJ",SqlDbType.VarChar){Value=zhaZhan.ZSSWSXBJ},
                        new SqlParameter("@ZSSWXXBJ",SqlDbType.VarChar){Value=zhaZhan.ZSSWXXBJ},
                        new SqlParameter("@ZXSWDXBJ",SqlDbType.VarChar){Value=zhaZhan.ZXSWDXBJ},
                        new SqlParameter("@ZXSWSXBJ",SqlDbType.VarChar){Value=zhaZhan.ZXSWSXBJ},
                        new SqlParameter("@ZXSWXXBJ",SqlDbType.VarChar){Value=zhaZhan.ZXSWXXBJ},
                        new SqlParameter("@ZSDCDYDBJ",SqlDbType.VarChar){Value=zhaZhan.ZSDCDYDBJ},
                        new SqlParameter("@ZSDCDYGDBJ",SqlDbType.VarChar){Value=zhaZhan.ZSDCDYGDBJ},
                        new SqlParameter("@ZSXM",SqlDbType.VarChar){Value=zhaZhan.ZSXM},
                        new SqlParameter("@ZXDCDYDBJ",SqlDbType.VarChar){Value=zhaZhan.ZXDCDYDBJ},
                        new SqlParameter("@ZXDCDYGDBJ",SqlDbType.VarChar){Value=zhaZhan.ZXDCDYGDBJ},
                        new SqlParameter("@ZXXM",SqlDbType.VarChar){Value=zhaZhan.ZXXM},
                        new SqlParameter("@ZSSWZT",SqlDbType.VarChar){Value=zhaZhan.ZSSWZT},
                        new SqlParameter("@ZXSWZT",SqlDbType.VarChar){Value=zhaZhan.ZXSWZT},
                        new SqlParameter("@ZSDCDYZT",SqlDbType.VarChar){Value=zhaZhan.ZSDCDYZT},
                        new SqlParameter("@ZXDCDYZT",SqlDbType.VarChar){Value=zhaZhan.ZXDCDYZT},
                };

                // This is the same IF EXISTS upsert as the other collect methods, filling the ZS-
                // and ZX- columns from the matching zhaZhan fields.
                string strsql = @"IF EXISTS (SELECT 1 FROM 全局状态 WHERE 设备ID=@EquipId)
                                        BEGIN
                                            UPDATE 全局状态 
				                            SET    采集时间=@CollectTime,[记录时间]=@mDtmTime,[设备状态]=@EquipStatus,[通讯状态]=@ConnectionStatus,[数据来源]=@SJLY,[闸上水位]=@ZSSW,[闸上空高]=@ZSKG,[闸下水位]=@ZXSW,[闸下空高]=@ZXKG,[闸上信号质量]=@ZSXHZL,[闸下信号质量]=@ZXXHZL,[闸上电池电压]=@ZSDCDY,[闸下电池电压]=@ZXDCDY,[闸上水位断线报警]=@ZSSWDXBJ,[闸上水位上限报警]=@ZSSWSXBJ,[闸上水位下限报警]=@ZSSWXXBJ,[闸下水位断线报警]=@ZXSWDXBJ,[闸下水位上限报警]=@ZXSWSXBJ,[闸下水位下限报警]=@ZXSWXXBJ,[闸上电池电压低报警]=@ZSDCDYDBJ,[闸上电池电压过低报警]=@ZSDCDYGDBJ,[闸上箱门]=@ZSXM,[闸下电池电压低报警]=@ZXDCDYDBJ,[闸下电池电压过低报警]=@ZXDCDYGDBJ,[闸下箱门]=@ZXXM,[闸上水位状态]=@ZSSWZT,[闸下水位状态]=@ZXSWZT,[闸上电池电压状态]=@ZSDCDYZT,[闸下电池电压状态]=@ZXDCDYZT
				                            WHERE 设备ID=@EquipId;
                                        END
                                       ELSE
                                        BEGIN
                                            INSERT INTO [全局状态] ([id],[设备ID],采集时间,[记录时间],[设备状态],[通讯状态],[数据来源],[闸上水位],[闸上空高],[闸下水位],[闸下空高],[闸上信号质量],[闸下信号质量],[闸上电池电压],[闸下电池电压],[闸上水位断线报警],[闸上水位上限报警],[闸上水位下限报警],[闸下水位断线报警],[闸下水位上限报警],[闸下水位下限报警],[闸上电池电压低报警],[闸上电池电压过低报警],[闸上箱门],[闸下电池电压低报警],[闸下电池电压过低报警],[闸下箱门],[闸上水位状态],[闸下水位状态],[闸上电池电压状态],[闸下电池电压状态])
				                            VALUES ((SELECT MAX(ID)+1 FROM 全局状态),@EquipId,@CollectTime,@mDtmTime,@EquipStatus,@ConnectionStatus,@SJLY,@ZSSW,@ZSKG,@ZXSW,@ZXKG,@ZSXHZL,@ZXXHZL,@ZSDCDY,@ZXDCDY,@ZSSWDXBJ,@ZSSWSXBJ,@ZSSWXXBJ,@ZXSWDXBJ,@ZXSWSXBJ,@ZXSWXXBJ,@ZSDCDYDBJ,@ZSDCDYGDBJ,@ZSXM,@ZXDCDYDBJ,@ZXDCDYGDBJ,@ZXXM,@ZSSWZT,@ZXSWZT,@ZSDCDYZT,@ZXDCDYZT);
                                        END";
                claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, strsql, parameters);//当前状态表


                // The history table is named by the same padded-id and current-year rule as in the
                // other collect methods.
                string strHistoryName = "历史记录_" + zhaZhan.EquipId.ToString().PadLeft(6, '0') + "_" + DateTime.Now.Year.ToString();//历史记录表
                string strsqlHistory = @$"INSERT INTO {strHistoryName}([设备ID],采集时间,[记录时间],[设备状态],[通讯状态],[数据来源],[闸上水位],[闸上空高],[闸下水位],[闸下空高],[闸上信号质量],[闸下信号质量],[闸上电池电压],[闸下电池电压],[闸上水位断线报警],[闸上水位上限报警],[闸上水位下限报警],[闸下水位断线报警],[闸下水位上限报警],[闸下水位下限报警],[闸上电池电压低报警],[闸上电池电压过低报警],[闸上箱门],[闸下电池电压低报警],[闸下电池电压过低报警],[闸下箱门],[闸上水位状态],[闸下水位状态],[闸上电池电压状态],[闸下电池电压状态])
				                            VALUES (@EquipId,@CollectTime,@mDtmTime,@EquipStatus,@ConnectionStatus,@SJLY,@ZSSW,@ZSKG,@ZXSW,@ZXKG,@ZSXHZL,@ZXXHZL,@ZSDCDY,@ZXDCDY,@ZSSWDXBJ,@ZSSWSXBJ,@ZSSWXXBJ,@ZXSWDXBJ,@ZXSWSXBJ,@ZXSWXXBJ,@ZSDCDYDBJ,@ZSDCDYGDBJ,@ZSXM,@ZXDCDYDBJ,@ZXDCDYGDBJ,@ZXXM,@ZSSWZT,@ZXSWZT,@ZSDCDYZT,@ZXDCDYZT);";
                // One parameter array serves both statements, so the current-state row and the
                // history row get the same 记录时间, unlike in GQSBCollectValue.
                claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, strsqlHistory, parameters);//历史记录表

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Creates, for every enabled equipment, an empty history table for the given year by
        /// copying the column layout of 历史记录模板. SELECT * INTO with WHERE 1=2 copies the column
        /// definitions but no rows, and not indexes or constraints. A name already found among user
        /// tables (xtype='U') is skipped, so the method can be run again safely for the same year.
        /// Run it for a year before the CollectValue methods store readings in that year.
        /// </summary>
        public static void CreateHistoryTable(string year)
        {
            try
            {
                // A year that does not parse as an integer ends the method without doing anything.
                // The name uses the parsed value, so an input with leading zeros such as "0042"
                // becomes "42" and will not match the four-digit year the collect methods use.
                if (!int.TryParse(year, out int intYear))
                {
                    return;
                }
                string strsql = @"SELECT ID from 设备信息 WHERE 是否启用='是'";
                DataTable dataTable = claSqlConnDB.ExecuteDataset(claSqlConnDB.gStrConnDefault, CommandType.Text, strsql).Tables[0];
                foreach (DataRow row in dataTable.Rows)
                {
                    // row["id"] reads the ID column, because a DataRow lookup by name falls back
                    // to a match that ignores letter case.
                    string strHistoryName = "历史记录_" + row["id"].ToString().PadLeft(6, '0') + "_" + intYear.ToString();//历史记录表
                    string strsqlHistory = @$"IF NOT EXISTS (select * from dbo.sysobjects where xtype='U' and Name ='{strHistoryName}') BEGIN SELECT * INTO {strHistoryName} FROM 历史记录模板 WHERE 1=2; END ";//历史记录表
                    claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.Text, strsqlHistory);//历史记录表
                }
            }
            catch (Exception e)
            {

            }
        }
        #region Foctory
        private static void InsertCollectValue(int EquipId, DateTime CollectTime, string EquipStatus, string ConnectionStatus, string SJLY, float SW, float ZSSW, float ZSKG, float ZXSW, float ZXKG, float XHZL, float ZSXHZL, float ZXXHZL, float DCDY, float ZSDCDY, float ZXDCDY, float FS, float FXDS,
            float WD, float SD, float FSZ, float ZFL, float WFZYL, float XSYL, float JRYL, float ZRYL, float LJYL, float QY, float KG,
            string SWDXBJ, string SWSXBJ, string SWXXBJ, string ZSSWDXBJ, string ZSSWSXBJ, string ZSSWXXBJ, string ZXSWDXBJ, string ZXSWSXBJ, string ZXSWXXBJ, string DCDYDBJ, string DCDYGDBJ, string XM, string ZSDCDYDBJ, string ZSDCDYGDBJ, string ZSXM, string ZXDCDYDBJ, string ZXDCDYGDBJ, string ZXXM, string SWZT, string ZSSWZT, string ZXSWZT, string DCDYZT, string ZSDCDYZT, string ZXDCDYZT, string FX, string ZFDXBJ, string ZFSXBJ, string ZFXXBJ,
            string FSYGZ, string FXYGZ, string WSDYGZ, string FSCGQGZ, string YLJGZ, string DCDYXXBJ, string DCDYXXXBJ)
        {
            try
            {
                SqlParameter[] parameters = {
                        new SqlParameter("@viIntEquipId",SqlDbType.Int){Value=EquipId},
                        new SqlParameter("@viDtmCollectTime",SqlDbType.DateTime){Value=CollectTime},
                        new SqlParameter("@viVchEquipStatus",SqlDbType.VarChar,10){Value=EquipStatus},
                        new SqlParameter("@viVchConnectionStatus",SqlDbType.VarChar,10){Value=ConnectionStatus},
                        new SqlParameter("@viVchSJLY",SqlDbType.VarChar,10){Value=SJLY},
                        new SqlParameter("@viNumSW",SqlDbType.Float){Value=SW},
                        new SqlParameter("@viNumZSSW",SqlDbType.Float){Value=ZSSW},
                        new SqlParameter("@viNumZSKG",SqlDbType.Float){Value=ZSKG},
                        new SqlParameter("@viNumZXSW",SqlDbType.Float){Value=ZXSW},
                        new SqlParameter("@viNumZXKG",SqlDbType.Float){Value=ZXKG},
                        new SqlParameter("@viNumXHZL",SqlDbType.Float){Value=XHZL},
                        new SqlParameter("@viNumZSXHZL",SqlDbType.Float){Value=ZSXHZL},
                        new SqlParameter("@viNumZXXHZL",SqlDbType.Float){Value=ZXXHZL},
                        new SqlParameter("@viNumDCDY",SqlDbType.Float){Value=DCDY},
                        new SqlParameter("@viNumZSDCDY",SqlDbType.Float){Value=ZSDCDY},
                        new SqlParameter("@viNumZXDCDY",SqlDbType.Float){Value=ZXDCDY},
                        new SqlParameter("@viNumFS",SqlDbType.Float){Value=FS},
                        new SqlParameter("@viNumFXDS",SqlDbType.Float){Value=FXDS},
                        new SqlParameter("@viNumWD",SqlDbType.Float){Value=WD},
                        new SqlParameter("@viNumSD",SqlDbType.Float){Value=SD},
                        new SqlParameter("@viNumFSZ",SqlDbType.Float){Value=FSZ},
                        new SqlParameter("@viNumZFL",SqlDbType.Float){Value=ZFL},
                        new SqlParameter("@viNumWFZYL",SqlDbType.Float){Value=WFZYL},
                        new SqlParameter("@viNumXSYL",SqlDbType.Float){Value=XSYL},
                        new SqlParameter("@viNumJRYL",SqlDbType.Float){Value=JRYL},
                        new SqlParameter("@viNumZRYL",SqlDbType.Float){Value=ZRYL},
                        new SqlParameter("@viNumLJYL",SqlDbType.Float){Value=LJYL},
                        new SqlParameter("@viNumQY",SqlDbType.Float){Value=QY},
                        new SqlParameter("@viNumKG",SqlDbType.Float){Value=KG},
                        new SqlParameter("@viVchSWDXBJ",SqlDbType.VarChar,50){Value=SWDXBJ},
                        new SqlParameter("@viVchSWSXBJ",SqlDbType.VarChar,50){Value=SWSXBJ},
                        new SqlParameter("@viVchSWXXBJ",SqlDbType.VarChar,50){Value=SWXXBJ},
                        new SqlParameter("@viVchZSSWDXBJ",SqlDbType.VarChar,50){Value=ZSSWDXBJ},
                        new SqlParameter("@viVchZSSWSXBJ",SqlDbType.VarChar,50){Value=ZSSWSXBJ},
                        new SqlParameter("@viVchZSSWXXBJ",SqlDbType.VarChar,50){Value=ZSSWXXBJ},
                        new SqlParameter("@viVchZXSWDXBJ",SqlDbType.VarChar,50){Value=ZXSWDXBJ},
                        new SqlParameter("@viVchZXSWSXBJ",SqlDbType.VarChar,50){Value=ZXSWSXBJ},
                        new SqlParameter("@viVchZXSWXXBJ",SqlDbType.VarChar,50){Value=ZXSWXXBJ},
                        new SqlParameter("@viVchDCDYDBJ",SqlDbType.VarChar,50){Value=DCDYDBJ},
                        new SqlParameter("@viVchDCDYGDBJ",SqlDbType.VarChar,50){Value=DCDYGDBJ},
                        new SqlParameter("@viVchXM",SqlDbType.VarChar,50){Value=XM},
                        new SqlParameter("@viVchZSDCDYDBJ",SqlDbType.VarChar,50){Value=ZSDCDYDBJ},
                        new SqlParameter("@viVchZSDCDYGDBJ",SqlDbType.VarChar,50){Value=ZSDCDYGDBJ},
                        new SqlParameter("@viVchZSXM",SqlDbType.VarChar,50){Value=ZSXM},
                        new SqlParameter("@viVchZXDCDYDBJ",SqlDbType.VarChar,50){Value=ZXDCDYDBJ},
                        new SqlParameter("@viVchZXDCDYGDBJ",SqlDbType.VarChar,50){Value=ZXDCDYGDBJ},
                        new SqlParameter("@viVchZXXM",SqlDbType.VarChar,50){Value=ZXXM},
                        new SqlParameter("@viVchSWZT",SqlDbType.VarChar,50){Value=SWZT},
                        new SqlParameter("@viVchZSSWZT",SqlDbType.VarChar,50){Value=ZSSWZT},
                        new SqlParameter("@viVchZXSWZT",SqlDbType.VarChar,50){Value=ZXSWZT},
                        new SqlParameter("@viVchDCDYZT",SqlDbType.VarChar,50){Value=DCDYZT},
                        new SqlParameter("@viVchZSDCDYZT",SqlDbType.VarChar,50){Value=ZSDCDYZT},
                        new SqlParameter("@viVchZXDCDYZT",SqlDbType.VarChar,50){Value=ZXDCDYZT},
                        new SqlParameter("@viVchFX",SqlDbType.VarChar,50){Value=FX},
                        new SqlParameter("@viVchZFDXBJ",SqlDbType.VarChar,50){Value=ZFDXBJ},
                        new SqlParameter("@viVchZFSXBJ",SqlDbType.VarChar,50){Value=ZFSXBJ},
                        new SqlParameter("@viVchZFXXBJ",SqlDbType.VarChar,50){Value=ZFXXBJ},
                        new SqlParameter("@viVchFSYGZ",SqlDbType.VarChar,50){Value=FSYGZ},
                        new SqlParameter("@viVchFXYGZ",SqlDbType.VarChar,50){Value=FXYGZ},
                        new SqlParameter("@viVchWSDYGZ",SqlDbType.VarChar,50){Value=WSDYGZ},
                        new SqlParameter("@viVchFSCGQGZ",SqlDbType.VarChar,50){Value=FSCGQGZ},
                        new SqlParameter("@viVchYLJGZ",SqlDbType.VarChar,50){Value=YLJGZ},
                        new SqlParameter("@viVchDCDYXXBJ",SqlDbType.VarChar,50){Value=DCDYXXBJ},
                        new SqlParameter("@viVchDCDYXXXBJ",SqlDbType.VarChar,50){Value=DCDYXXXBJ}};

                claSqlConnDB.ExecuteNonQuery(claSqlConnDB.gStrConnDefault, CommandType.StoredProcedure, "pAddValue", parameters);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Evaluates a boolean expression string with DataTable.Compute. The result must be a
        /// boolean; an expression that does not evaluate to one gives false.
        /// </summary>
        private static bool LogicEx(string vStrLogic)
        {
            // Compute evaluates the text with DataTable expression syntax on a table that has no
            // columns, so the text may hold only literals and operators. Example: "3<=5" gives
            // true, while "abc>1" names a column that does not exist, throws, and gives false.
            bool flag = false;
            try
            {
                DataTable dataTable = new DataTable();
                flag = (bool)dataTable.Compute(vStrLogic, null);
            }
            catch (Exception ex)
            {
            }
            return flag;
        }


        /// <summary>
        /// Starts with the required ClientID condition and adds the Topic and StationAddress
        /// conditions only for non-empty values. The text begins with a space so that it can be
        /// appended straight to a query. Its conditions and placeholder names must stay in step
        /// with GetMySqlParameters, so that each placeholder has a parameter.
        /// </summary>
        private static string GetWhere(string vStrClientId, string vStrTopic = "", string vStrStationAddress = "")
        {
            string strWhere = "";
            try
            {
                strWhere = " WHERE t_dxh_point_data_set.ClientID=@ClientID";
                if (!string.IsNullOrEmpty(vStrTopic))
                {
                    strWhere += " AND t_dxh_point_data_set.Topic =@Topic";

                }
                if (!string.IsNullOrEmpty(vStrStationAddress))
                {
                    strWhere += " AND t_dxh_point_data_set.StationAddress =@StationAddress";
                }
            }
            catch (Exception ex)
            {

            }
            return strWhere;

        }


        private static MySql.Data.MySqlClient.MySqlParameter[] GetMySqlParameters(string vStrClientId, string vStrTopic = "", string vStrStationAddress = "")
        {
            MySql.Data.MySqlClient.MySqlParameter[] parameters = null;
            try
            {
                System.Collections.ArrayList arr = new System.Collections.ArrayList();
                // The client id and topic are declared with size 50 and the station address with
                // size 10.
                arr.Add(new MySql.Data.MySqlClient.MySqlParameter("@ClientID", MySql.Data.MySqlClient.MySqlDbType.VarChar, 50) { Value = vStrClientId });
                if (!string.IsNullOrEmpty(vStrTopic))
                {
                    arr.Add(new MySql.Data.MySqlClient.MySqlParameter("@Topic", MySql.Data.MySqlClient.MySqlDbType.VarChar, 50) { Value = vStrTopic });
                }
                if (!string.IsNullOrEmpty(vStrStationAddress))
                {
                    arr.Add(new MySql.Data.MySqlClient.MySqlParameter("@StationAddress", MySql.Data.MySqlClient.MySqlDbType.VarChar, 10) { Value = vStrStationAddress });
                }
                parameters = new MySql.Data.MySqlClient.MySqlParameter[arr.Count];
                for (int i = 0; i < arr.Count; i++)
                {
                    parameters[i] = (MySql.Data.MySqlClient.MySqlParameter)arr[i];
                }

            }
            catch (Exception ex)
            {

            }
            return parameters;

        }
        #endregion

    }
}
