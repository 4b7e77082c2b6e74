/*
 * Checks a CRC-16 on received frames: CRCCalc computes it with start value 0xFFFF and reflected
 * polynomial 0xA001 (the Modbus RTU form), and IsRightData compares it with a frame's last two
 * bytes.
 */
using System.Linq;

namespace DataCollectServer.DataValidation
{
    public class DataCRCValidation
    {
        public static byte[] CRCCalc(byte[] data)
        {
            int intCrc = 0xFFFF;

            for (int i = 0; i < data.Length; i++)
            {
                // Each byte is XORed into the low 8 bits and shifted out bit by bit, XORing 0xA001
                // whenever a 1 falls off.
                intCrc ^= data[i];

                for (int j = 0; j < 8; j++)
                {
                    int intLowBit = intCrc & 1;
                    intCrc >>= 1;
                    intCrc &= 0x7FFF;

                    if (intLowBit == 1)
                    {
                        intCrc ^= 0xA001;
                    }

                    intCrc &= 0xFFFF;
                }
            }

            // Low byte first: for 01 03 00 00 00 01 the CRC 0x0A84 comes back as 84 0A, the order
            // a valid frame must end with.
            byte[] arrByte = new byte[2];
            arrByte[1] = (byte)(intCrc >> 8 & 0xFF);
            arrByte[0] = (byte)(intCrc & 0xFF);

            return arrByte;
        }
        public static byte[] CRCCalc(byte[] data, int offset, int length)
        {
            var result = data.Skip(offset).Take(length).ToArray();
            return CRCCalc(result);
        }
        public static bool IsRightData(byte[] data)
        {
            // Fewer than two bytes gives arrays of unequal length and so false; null data throws.
            byte[] crc2 = data.Skip(data.Length - 2).Take(2).ToArray();
            byte[] crc = CRCCalc(data, 0, data.Length - 2);

            return ByteArrayIsEqual(crc2, crc);
        }
        /// <summary>
        /// 判断两组byte数据大小是否相等
        /// </summary>
        private static bool ByteArrayIsEqual(byte[] data1, byte[] data2)
        {
            if (data1.Length != data2.Length)
                return false;
            if (data1 == null || data2 == null)
                return false;

            for (int i = 0; i < data1.Length; i++)
            {
                if (data1[i] != data2[i])
                    return false;
            }

            return true;
        }
    }
}
