/*
 * Tests the packet helpers against one fixed request. The request is built into bytes with
 * buildRequestByte, turned into hex and parsed back by hexStrToPacket, both as built and with a
 * zero-filled slot inserted after the header. The other tests check Printobj's console output, the
 * CRC16 value for the ASCII digits 1 to 9, and EnumHelper's mapping between device names and codes
 * in both directions.
 */
using System.Text;
using ElneLia;
using ElneLia.BasePacket;
using ElneLia.Common;
using ElneLia.Utils;
using Xunit;

namespace Velrivel.Tests;

public class PacketTests
{
    static readonly RequsetPacket Request = new(USB_CMD.USB_READ, DEVICE.TOOL, DEVICE.IOT, CAN.CAN_WRITE, "60", "13", "BF02");

    // The 65-byte request without its report id is a report: 3-byte header, then the bus slot.
    static string Report(string between = "") => Convert.ToHexString(PacketParse.buildRequestByte(Request)).Substring(2).Insert(6, between);

    /// <summary>
    /// DataLen 2 matches the four hex characters of the payload BF02, which is two bytes.
    /// </summary>
    static void AssertRequest(Packet p)
    {
        Assert.Equal((DEVICE.TOOL, DEVICE.IOT, CAN.CAN_WRITE, "60", "13", 2, "BF02"), (p.Source, p.Target, p.Can, p.Code, p.SubCode, p.DataLen, p.Data));
    }

    [Fact]
    public void RequestSlotParsesBackToTheSameFields()
    {
        AssertRequest(Assert.Single(PacketParse.hexStrToPacket(Report())));
    }

    [Fact]
    public void AllZeroSlotIsSkipped()
    {
        // The 26 inserted zero characters form a 13-byte slot after the header's six hex
        // characters, and Assert.Single shows that the slot yields no packet.
        AssertRequest(Assert.Single(PacketParse.hexStrToPacket(Report(new string('0', 26)))));
    }

    [Fact]
    public void PrintInfoWritesAClassesProperties()
    {
        var console = Console.Out;
        var text = new StringWriter();
        // Console output is redirected so it can be captured, and the finally block restores it so
        // later tests print normally.
        Console.SetOut(text);
        try { Printobj.PrintInfo(Request); }
        finally { Console.SetOut(console); }
        Assert.Contains("Payload:BF02", text.ToString());
    }

    [Fact]
    public void Crc16XmodemCheckValue()
    {
        Assert.Equal(0x31C3, CRC16.Crc16xmodem(Encoding.ASCII.GetBytes("123456789"), 0xFFFF, 0));
    }

    [Fact]
    public void EnumHelperMapsDeviceNameToCodeAndBack()
    {
        Assert.Equal("06", EnumHelper.getDeviceValue("COM_MODULE"));
        Assert.Equal(DEVICE.IOT, Enum.Parse<DEVICE>(EnumHelper.getDeviceKey("06")));
    }
}
