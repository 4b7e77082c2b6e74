/*
 * Checks the CRC helper against known frames, and the frame check that is built on it.
 */
using DataCollectServer.DataValidation;
using Xunit;

namespace DataCollectServer.Tests;

/// <summary>
/// CRC-16/MODBUS over a frame, low byte first.
/// </summary>
public class CrcTests
{
    [Fact]
    public void CrcOfAWholeArrayAndOfAPart()
    {
        // Frame 01 03 02 01 F4 gives CRC 0x53B8, so B8 comes first.
        Assert.Equal(new byte[] { 0xB8, 0x53 }, DataCRCValidation.CRCCalc(new byte[] { 0x01, 0x03, 0x02, 0x01, 0xF4 }));
        // The check value of CRC-16/MODBUS over "123456789" is 0x4B37.
        Assert.Equal(new byte[] { 0x37, 0x4B }, DataCRCValidation.CRCCalc(System.Text.Encoding.ASCII.GetBytes("123456789")));
        // The same five bytes at offset 1, with AA bytes around them, give the same CRC, so the
        // two ints are a start index and a count.
        Assert.Equal(new byte[] { 0xB8, 0x53 }, DataCRCValidation.CRCCalc(new byte[] { 0xAA, 0x01, 0x03, 0x02, 0x01, 0xF4, 0xAA }, 1, 5));
    }

    [Fact]
    public void IsRightDataChecksTheLastTwoBytes()
    {
        Assert.True(DataCRCValidation.IsRightData(new byte[] { 0x01, 0x03, 0x02, 0x01, 0xF4, 0xB8, 0x53 }));
        // Swapped CRC bytes fail.
        Assert.False(DataCRCValidation.IsRightData(new byte[] { 0x01, 0x03, 0x02, 0x01, 0xF4, 0x53, 0xB8 }));
        Assert.False(DataCRCValidation.IsRightData(new byte[] { 0x01, 0x03, 0x02, 0x01, 0xF5, 0xB8, 0x53 }));
    }
}
