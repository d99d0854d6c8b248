/*
 * Names what an authorization check is for: a device plus its hardware and software versions.
 */
using ElneLia.Common;
using Besst.Core.Services.Abstractions.Models.Enums;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class VerifyProAuthInput
    {
        public DEVICE Device { get; set; }
        public string HardwareVersion { get; set; }

        public string SoftwareVersion { get; set; }
    }
}
