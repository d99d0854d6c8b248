using Besst.Core.Drivers;
using Besst.Core.Services;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.FirmWares;
using ElneLia.Utils;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Velrivel.Tests.Core;

public class BinFileCheckTests
{
    // The service watches the shared box, so it gets a real login session to tell.
    static readonly FirmWareService Service = new(new DriverFactory(NullLogger.Instance), null, new LoginService(NullLogger.Instance, null), NullLogger.Instance, null);

    // A CAN image: type byte 0x81, reserved bytes 18..31 empty, bytes 16-17 the CRC of the body after byte 32.
    static byte[] CanImage()
    {
        var image = new byte[96];
        image[2] = 0x81;
        for (var i = 32; i < image.Length; i++) image[i] = (byte)i;
        var crc = CRC16.Crc16xmodem(image[32..], 0, 0);
        (image[16], image[17]) = ((byte)(crc >> 8), (byte)crc);
        return image;
    }

    [Fact]
    public async Task GoodImagePassesAndCorruptedImageFailsTheCrc()
    {
        var image = CanImage();
        Assert.Equal(BinFileCheckResult.SUCCESS, await Service.BinFileCheck(image));

        image[50] ^= 0xFF;
        Assert.Equal(BinFileCheckResult.ERROR_CRC, await Service.BinFileCheck(image));
    }

    [Fact]
    public async Task ReservedBytesInUseSkipTheCrc()
    {
        var image = CanImage();
        image[50] ^= 0xFF;
        image[20] = 1;
        Assert.Equal(BinFileCheckResult.SUCCESS, await Service.BinFileCheck(image));
        Assert.Equal(BinFileCheckResult.SUCCESS, ElneLia.GetFirmwareRequest.binFileCheck(image));
    }
}
