/*
 * Turns a received device payload into sensor values: ExecData checks the payload's CRC, looks up
 * the device record for the client id, then picks a decoding by the record's type and saves the
 * result through DAL. Raw readings start at byte 3 and are read either as a two-byte big-endian
 * integer scaled by 0.01 or as four-byte IEEE floats, and some types subtract them from the
 * record's azgd1 or azgd2. For type 3 the static ZhaZhans list keeps one record per equipment id
 * and merges readings from two clients until that record's SaveFlag allows a save. Each call
 * returns a text line for display, or an error message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DataCollectServer.DataExec
{
    /// <summary>
    /// 数据解释类
    /// </summary>
    public class DataExecHelper
    {
        /// <summary>
        /// Shared by all calls and only added to here; entries are found by EquipId and keep their
        /// last values between saves.
        /// </summary>
        public static List<Model.MdlZhaZhan> ZhaZhans = new List<Model.MdlZhaZhan>();
   
        /// <summary>
        /// 执行数据换算，将设备的常规数据转换成传感器数据（物理量）
        /// </summary>
        public static string ExecData(string vStrClientId,string vStrTopic,byte[] vBytPayload)
        {
            try
            {
                // Runs first so a corrupted frame never reaches the database; the last two bytes
                // must be the CRC of everything before them.
                if (!DataValidation.DataCRCValidation.IsRightData(vBytPayload))
                {
                    return "数据校验失败！";
                }

                // The client id must match a device record, and only its first row is used.
                DataTable dt = DAL.GetEquipInfo(vStrClientId);
                if (dt == null || dt.Rows.Count <= 0)
                {
                    return "非系统设备数据！";
                }

                DataRow dr = dt.Rows[0];
                // int.Parse throws on a non-numeric ID or type, and the catch below turns that
                // into the returned message.
                int mIntEquipID = int.Parse(dr["ID"].ToString());
                string name = dr["name"].ToString();
                int mode = int.Parse(dr["type"].ToString());

                float azgd1 = 0;
                // An empty or non-numeric azgd1 becomes 0, so the subtraction below then gives the
                // negated reading, e.g. 0 - 3.0 = -3.0.
                if (!float.TryParse(dr["azgd1"].ToString(), out azgd1))
                {
                    azgd1 = 0;
                }
                float azgd2 = 0;
                if (!float.TryParse(dr["azgd2"].ToString(), out azgd2))
                {
                    azgd2 = 0;
                }

                string str = "";
                switch (mode)
                {
                    case 1:
                        #region 渍水
                        // Example: bytes 0x01 0x2C at offsets 3 and 4 give hex 012C = 300, and 300
                        // * 0.01 = 3.00, stored without any azgd offset.
                        double zssw = ByteToSixten(vBytPayload, 3, 2)*0.01;

                        DAL.DLZSCollectValue(mIntEquipID, DateTime.Now, "全部正常", "全部正常", "实时数据", zssw, 22, 12, "正常", "正常", "正常", "关", "正常", "正常", "正常", "正常");
                        str = name + "-渍水水位：" + zssw.ToString();
                        #endregion
                        break;
                    case 2:
                        #region 管渠
                        float gkkg = ByteToSixten(vBytPayload, 3, 2)*0.01f;

                        // With azgd1 = 5.0 and a raw 300 (3.00), gqsw is 2.0; both the difference
                        // and the raw 3.00 are stored.
                        float gqsw = azgd1 - gkkg;
                        DAL.GQSBCollectValue(mIntEquipID, DateTime.Now, "全部正常", "全部正常", "定时记录", gqsw, 22, 12, gkkg, "正常", "正常", "正常", "正常", "正常", "关", "正常", "正常");
                        str = name + "-水位：" + gqsw.ToString() + "_空高：" + gkkg.ToString();
                        #endregion
                        break;
                    case 3:
                        #region 闸坝
                        float zzkg = ByteToSixten(vBytPayload, 3, 2)*0.01f;

                        Model.MdlZhaZhan mZhaZhan =ZhaZhans.Find(item => item.EquipId == mIntEquipID);
                          
                        // Client ids ending in "-1" fill the ZS fields against azgd1; any other id
                        // fills the ZX fields against azgd2, so two clients can feed one record.
                        if(vStrClientId.EndsWith("-1"))
                        {
                            float zzsw = azgd1 - zzkg;
                            if (mZhaZhan==null)
                            {
                                mZhaZhan = new Model.MdlZhaZhan() { EquipId = mIntEquipID };
                                ZhaZhans.Add(mZhaZhan);
                            }
                        
                            // Assigning ZSSW counts a reading and may set SaveFlag, so it must
                            // happen before the SaveFlag check below.
                            mZhaZhan.ZSCJSJ = DateTime.Now;
                            mZhaZhan.ZSSW = zzsw;
                            mZhaZhan.ZSKG = zzkg;
                            mZhaZhan.ZSDCDY = 12;
                            mZhaZhan.ZSXHZL = 22;
                            mZhaZhan.ZSXM = "关";
                            str = name + "-闸上液位：" + zzsw.ToString() + "-空高：" + zzkg.ToString();

                        }
                        else
                        {

                            float zxsw =  azgd2 - zzkg;

                            if (mZhaZhan == null)
                            {
                                mZhaZhan = new Model.MdlZhaZhan() { EquipId = mIntEquipID };
                                ZhaZhans.Add(mZhaZhan);
                            }
                                mZhaZhan.ZXCJSJ = DateTime.Now;
                            mZhaZhan.ZXSW = zxsw;
                            mZhaZhan.ZXKG = zzkg;
                            mZhaZhan.ZXDCDY =12;
                            mZhaZhan.ZXXHZL = 22;
                            mZhaZhan.ZXXM = "关";
                            str = name + "-闸下液位：" + zxsw.ToString() + "-空高：" + zzkg.ToString();
                        }

                        // Saves once both sides have a reading since the last save, or one side
                        // has three; e.g. ZS, ZS, ZX saves on the ZX reading. Init then resets
                        // only the counters.
                        if (mZhaZhan.SaveFlag)
                        {
                            DAL.ZhaZhanCollectValue(mZhaZhan);
                            mZhaZhan.Init();
                        }
                        #endregion
                        break;
                    case 4:
                        // Types 4 and 5 decode nothing, store nothing and return an empty string.
                        str = "";
                        break;
                    case 5:
                        str = "";
                        break;
                    case 7:
                        #region 管渠2
                        // Two big-endian floats: gqsw1 from bytes 3-6 and gkkg1 from bytes 7-10,
                        // so the payload needs at least 11 bytes; no azgd offset is applied.
                        float gkkg1 = ByteToFloat(vBytPayload, 7, 4);
                        float gqsw1 = ByteToFloat(vBytPayload, 3, 4);
                        DAL.GQSBCollectValue(mIntEquipID, DateTime.Now, "全部正常", "全部正常", "定时记录", gqsw1, 22, 12, gkkg1, "正常", "正常", "正常", "正常", "正常", "关", "正常", "正常");
                        str = name + "-水位：" + gqsw1.ToString() + "_空高：" + gkkg1.ToString();
                        #endregion
                        break;
                    default:
                        str = "未知设备类型！";
                        break;
                }
                return str;
            }
            catch (Exception ex)
            {
                // Every failure, including DAL errors, comes back as text, just like a normal
                // result.
                return ex.Message;
            }
        }
        /// <summary>
        /// 浮点 4个字节 CD AB
        /// </summary>
        private static float ByteToCDABFloat(byte[] vBytPayload,int offset, int len)
        {
            // Swaps the two 16-bit words before decoding: input 00 00 41 20 becomes 41 20 00 00,
            // which ByteToFloat reads as 10.0.
            if (len != 4)
            {
                throw new ArgumentException("数据字节长度配置错误");
            }
            byte[] arrNew = new byte[len];

            //AB CD
            arrNew[0] = vBytPayload[2+offset];
            arrNew[1] = vBytPayload[3 + offset];
            arrNew[2] = vBytPayload[offset];
            arrNew[3] = vBytPayload[1 + offset];

            return ByteToFloat(arrNew,0,4);
        }
        /// <summary>
        /// 浮点 4个字节 DC BA
        /// </summary>
        private static float ByteToDCBAFloat(byte[] vBytPayload, int offset, int len)
        {
            // Reverses all four bytes: input 00 00 20 41 becomes 41 20 00 00, i.e. 10.0.
            if (len != 4)
            {
                throw new ArgumentException("数据字节长度配置错误");
            }
            byte[] arrNew = new byte[len];

            //AB CD
            arrNew[0] = vBytPayload[3 + offset];
            arrNew[1] = vBytPayload[2 + offset];
            arrNew[2] = vBytPayload[1 + offset];
            arrNew[3] = vBytPayload[offset];
          

            return ByteToFloat(arrNew, 0, 4);
        }
        /// <summary>
        /// 将16进制字符串转成浮点型数值
        /// </summary>
        private static float ByteToFloat(byte[] vBytPayload,int offset,int len)
        {
            // Bytes that cannot be read, e.g. when offset + len runs past the array, throw to
            // ExecData, which shows the error and stores nothing.
            float fReturn = -999;
            try
            {
                // Hex text keeps array order, so the first byte is the most significant: 41 20 00
                // 00 gives "41200000".
                string FinalDatStr = BitConverter.ToString(vBytPayload, offset, len).Replace("-", "");
                uint v = Convert.ToUInt32(FinalDatStr, 16);
                // GetBytes and ToSingle both use the machine's byte order, so the float gets
                // exactly the bit pattern v; 0x41200000 is 10.0.
                fReturn = BitConverter.ToSingle(BitConverter.GetBytes(v), 0);
            }
            catch(Exception ex)
            {
                throw;
            }

            return fReturn;
        }
        /// <summary>
        /// 将16进制字符串转成10进制数据
        /// </summary>
        private static float ByteToSixten(byte[] vBytPayload, int offset, int len)
        {
            // A short payload throws to ExecData, like ByteToFloat.
            float fReturn = -999;
            try
            {
                string FinalDatStr = BitConverter.ToString(vBytPayload, offset, len).Replace("-", "");
                // Read as an unsigned big-endian number; two bytes give 0 to 65535, e.g. FF FF
                // gives 65535.
                int v = int.Parse(FinalDatStr,System.Globalization.NumberStyles.HexNumber);
                fReturn = v;
            }
            catch(Exception ex)
            {
                throw;
            }

            return fReturn;
        }
        /// <summary>
        /// 将具体某一个字节的某一个bit转成布尔值
        /// </summary>
        private static bool ByteToBit(byte[] vBytPayload, int offset, int len, int channel, bool isLittleEndian = false)
        {
            bool bReturn = false;
            try
            {
                // Array.Reverse changes the caller's array in place, so offset counts from the
                // original end and the payload stays reversed afterwards.
                if (isLittleEndian)
                {
                    Array.Reverse(vBytPayload);
                }
                string FinalDatStr = BitConverter.ToString(vBytPayload, offset, len).Replace("-", "");
                uint v = Convert.ToUInt32(FinalDatStr, 16);
                // The binary text is padded to len bytes, so channel 0 is the highest bit of the
                // data.
                string sss = Convert.ToString(v, 2).PadLeft(len * 8, '0');
                // Example: one byte 0x05 gives "00000101", so channels 5 and 7 are true; a channel
                // outside 0..len*8-1, or any exception, yields false.
                if (channel < 0 || channel > sss.Length - 1)
                {

                }
                else
                {
                    bReturn = sss.Substring(channel, 1) == "1";
                }
            }
            catch (Exception)
            {
            }
            return bReturn;
        }
    }
}
