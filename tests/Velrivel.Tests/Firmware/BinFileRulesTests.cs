/*
 * Checks FirmWareService's bin-file handling without starting the app. A 64-byte header that is
 * all zero except the type byte at index 2 (and optionally byte 4) goes through GetBinFileInfo and
 * BinFileCheck. Files from Cloud.MakeBin go through ConvertBufferToPacketList, and the start
 * packet, the numbered slices and the empty last packet are compared byte by byte. The last test
 * sends a file with no body to the SimBox box and expects the upload to time out.
 */
using Besst.Core.Drivers;
using Besst.Core.Services;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.Services.FirmWares;
using ElneLia.Common;
using Microsoft.Extensions.Logging.Abstractions;
using Velrivel.Tests.Device;
using Xunit;

namespace Velrivel.Tests.Firmware;

using Cloud = CloudServer.Cloud;

/// <summary>The bin-file header rules, the packets built from a file, and a transfer the box never answers.</summary>
public class BinFileRulesTests
{
    static readonly FirmWareService Service = new(new DriverFactory(NullLogger.Instance), null, new LoginService(NullLogger.Instance, null), NullLogger.Instance, null);

    /// <summary>
    /// Every byte other than the type and byte 4 is zero, so bytes 4 to 15 are all zero unless
    /// byte4 is given.
    /// </summary>
    static byte[] Header(byte type, byte byte4 = 0)
    {
        var file = new byte[64];
        file[2] = type;
        file[4] = byte4;
        return file;
    }

    [Fact]
    public async Task EachHeaderTypeGivesItsFileAndTargetType()
    {
        var expected = new (byte, BinFileType, BinTargetType)[]
        {
            (0x81, BinFileType.CAN_BIN, BinTargetType.SR_TYPE), (0x8F, BinFileType.CAN_BIN, BinTargetType.BT_TYPE),
            (0x94, BinFileType.CAN_BIN, BinTargetType.DBT_TYPE), (0x9E, BinFileType.CAN_BIN, BinTargetType.UNKNOWN_TYPE),
            (0x02, BinFileType.UART_BIN, BinTargetType.DP_TYPE), (0x07, BinFileType.UART_BIN, BinTargetType.UNKNOWN_TYPE),
            (0xFC, BinFileType.CAN_BIN, BinTargetType.BST_TYPE), (0x9F, BinFileType.UNKNOWN_BIN, BinTargetType.UNKNOWN_TYPE),
        };
        foreach (var (type, file, target) in expected)
        {
            var info = await Service.GetBinFileInfo(Header(type));
            Assert.Equal((type, file, target), (type, info.FileType, info.TargetType));
        }
        // Type 0x00 matches none of the listed types, and the check rejects it with
        // ERROR_BIN_DATA.
        Assert.Equal(BinFileCheckResult.ERROR_BIN_DATA, await Service.BinFileCheck(Header(0x00)));
    }

    [Fact]
    public async Task UartAndBoxFilesNeedBytes4To15Empty()
    {
        Assert.Equal(BinFileCheckResult.SUCCESS, await Service.BinFileCheck(Header(0x01)));
        Assert.Equal(BinFileCheckResult.SUCCESS, await Service.BinFileCheck(Header(0xFC)));
        var file = Header(0xFC);
        file[15] = 1;
        Assert.Equal(BinFileCheckResult.ERROR_BIN_DATA, await Service.BinFileCheck(file));
        Assert.Equal(BinFileCheckResult.ERROR_BIN_DATA, await Service.BinFileCheck(Header(0x01, 0x40)));
    }

    [Fact]
    public void PacketsCarryLengthCrcHeaderAndNumberedSixtyByteSlices()
    {
        var file = Cloud.MakeBin(0x82, "CR-S1");
        var packets = Service.ConvertBufferToPacketList(file);
        var body = file[16..];
        var crc = Cloud.Crc(body);
        // The body is everything after the 16-byte header. The start packet holds the body length
        // big-endian in bytes 7 and 8, its CRC big-endian in bytes 9 and 10, then 5A A5 and the
        // type byte.
        Assert.Equal(new byte[] { 0, 0x24, 0, 0, 9, 0, 0, (byte)(body.Length >> 8), (byte)body.Length, (byte)(crc >> 8), (byte)crc, 0x5A, 0xA5, 0x82, 0 }, packets[0][..15]);
        // There is one start packet, one packet per started 60-byte slice, and one last packet.
        // For example, a 2000-byte body gives (2000+59)/60 = 34 slices, so 36 packets in all.
        Assert.Equal(2 + (body.Length + 59) / 60, packets.Count);
        // The second-to-last packet is the last data slice. Byte 3 is its number, 33, and byte 4
        // is its length; with a 2000-byte body that is 2000 - 33*60 = 20.
        Assert.Equal(new byte[] { 0, 0x23, 0, 33, (byte)(body.Length - 33 * 60) }, packets[^2][..5]);
        // The last packet is empty.
        Assert.Empty(packets[^1]);
    }

    [Fact]
    public void LongStartPacketAndBoxValidatePacket()
    {
        var file = Cloud.MakeBin(0xFC, "BST-S9");
        file[3] = 7;
        file[4] = 0x40;
        var packets = Service.ConvertBufferToPacketList(file);
        // With type 0xFC and byte 4 set, the start packet uses 0x25 instead of 0x24. A second
        // packet with 0x29 follows and carries 5A A5, the type and header bytes 3 and 4.
        Assert.Equal(new byte[] { 0, 0x25, 0 }, packets[0][..3]);
        Assert.Equal(new byte[] { 0, 0x29 }, packets[1][..2]);
        Assert.Equal(new byte[] { 0x5A, 0xA5, 0xFC, 7, 0x40, 0 }, packets[1][11..17]);
    }

    [Fact]
    public async Task ATransferTheBoxNeverAnswersTimesOut()
    {
        _ = SimBox.Box;
        await Service.BinFileCheck(Cloud.MakeBin(0x82, "CR-S1"));
        // An empty body: the box never computes a CRC, so the end frame waits in vain.
        var packets = Service.ConvertBufferToPacketList(Header(0x82)[..16]);
        Assert.Equal(FIRMWARE_RESULT.ERROR_TIME_OUT, await Service.UplodaFileFromLocalToBeest(new FirmWare { Device = DEVICE.CTL }, packets));
    }
}
