/*
 * Drives the program's CAN read and write services and its notification parsing against the
 * simulated box, comparing results with the box's own node values. The box, the device singleton
 * and the static online flags are shared across tests, so each test sets or checks them with that
 * in mind. Write tests read a parameter block, change one field and read it back to see whether
 * the change took.
 */
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.Services.CanResponse;
using System.Reflection;
using ElneLia;
using ElneLia.BasePacket;
using ElneLia.Common;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Velrivel.Tests.Device;

/// <summary>The program's device services against the stand-in box.</summary>
[Collection("Box")]
public class DeviceTests
{
    readonly CanReadService _read = new CanReadService(NullLogger.Instance);
    readonly CanWriteService _write = new CanWriteService();

    /// <summary>
    /// Reading SimBox.Box starts the box and opens the device on first use, so it is ready before
    /// any test body runs.
    /// </summary>
    public DeviceTests() => _ = SimBox.Box;

    [Fact]
    public async Task ReadsAComponentsVersionsModelAndSerialNumber()
    {
        var info = await _read.ReadDeviceBasicInfo(DEVICE.BAT);
        var bat = SimBox.Box.Nodes[DEVICE.BAT];
        Assert.Equal((bat.Hw, bat.Sw, bat.Model, bat.Sn), (info.HardwareVersinNumber, info.SoftwareVersionNumber, info.DeviceType, info.SerialNumber));
    }

    [Fact]
    public async Task OnlineFlagsTurnOnFromTheBroadcasts()
    {
        Diagnosis.Stage.Retire();
        // The flags are static and may still be on from an earlier test, so they are cleared
        // first; otherwise the check would pass without any broadcast.
        NotityService.HMIOnline = NotityService.CTLOnline = NotityService.BATOnline = NotityService.IOTOnline = false;
        var notity = new NotityService();
        notity.StartParseNotityCan();
        bool Online() => NotityService.HMIOnline && NotityService.CTLOnline && NotityService.BATOnline && NotityService.IOTOnline;
        // Polls up to 50 × 100 ms = 5 s.
        for (int i = 0; i < 50 && !Online(); i++) await Task.Delay(100);
        notity.StopParseNotityCan();
        Assert.True(Online());
    }

    [Fact]
    public void APacketHandedInWhileAnotherIsPublishedCarriesOnlyItsOwnReadings()
    {
        var notity = new NotityService();
        var published = new List<string>();
        Task other = null;
        notity.NotifyParsedEvent += (_, e) =>
        {
            // Each publication records its own reading names, sorted and joined with "+", so
            // readings from two packets in one event would appear as a single combined entry.
            published.Add(string.Join("+", e.NotifyParsed.Keys.Order()));
            // While the brake reading is published, a second receive thread hands in an assistance reading.
            if (published.Count == 1)
                (other = Task.Run(() => notity.ProcessPacket(new Packet { Code = "32", SubCode = "02", Data = "05" }))).Wait(300);
        };
        notity.ProcessPacket(new Packet { Code = "12", SubCode = "00", Data = "03" });
        // The second packet's task is set inside the first publication; waiting on it again makes
        // sure its publication has finished before the list is compared.
        other.Wait();
        Assert.Equal(["Brake", "Assitance"], published);
    }

    [Fact]
    public async Task AWrittenParameterBlockReadsBackChanged()
    {
        var before = await _read.getParamInfo1("BF02");
        before.CurrentLevel3 += 7;
        // The block read before the edit supplies the origin hex, and "BF02" is the permission
        // code; the returned OriginHex must equal a fresh read's.
        var written = await _write.setParam1(before.OriginHex, before, "BF02");
        var after = await _read.getParamInfo1("BF02");
        Assert.True(written.IsSuccess);
        Assert.Equal(before.CurrentLevel3, after.CurrentLevel3);
        Assert.Equal(written.OriginHex, after.OriginHex);
    }

    [Fact]
    public async Task AWriteWithAWrongPermissionCodeIsRefused()
    {
        var before = await _read.getParamInfo1("BF02");
        before.SpeedLevel1 += 1;
        // The same write with "1234" as the code, so the refusal and the unchanged value come from
        // the code alone.
        var written = await _write.setParam1(before.OriginHex, before, "1234");
        Assert.False(written.IsSuccess);
        Assert.NotEqual(before.SpeedLevel1, (await _read.getParamInfo1("BF02")).SpeedLevel1);
    }

    [Fact]
    public async Task ReadsTheControllerVoltage()
    {
        Assert.Equal(SimBox.Box.CtlVoltage, await _read.GetCTLVoltage());
    }

    [Fact]
    public async Task ABoxCommandWithAPresetReplyDetachesItsHandler()
    {
        var tool = new HandlerTool();
        await tool.writeToolCmd(HandlerTool.wakeUp(""));
        // The private hexdataDelegate field is read by reflection; a null field is treated as an
        // empty invocation list.
        var handlers = (Delegate)typeof(BSTDevice).GetField("hexdataDelegate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BSTDevice.GetSingleton());
        Assert.DoesNotContain(handlers?.GetInvocationList() ?? [], d => d.Target == tool);
    }
}
