/*
 * Carries the same device and version fields as VerifyProAuthInput, plus an AuthStatus giving the
 * verification outcome.
 */
using ElneLia.Common;
using Besst.Core.Services.Abstractions.Models.Enums;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class VerifyProAuthOutput
    {
        public DEVICE Device { get; set; }
        public string HardwareVersion { get; set; }

        public string SoftwareVersion { get; set; }

        public AuthStatus Status { get; set; }
    }
}
