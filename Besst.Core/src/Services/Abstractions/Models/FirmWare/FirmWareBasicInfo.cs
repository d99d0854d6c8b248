/*
 * Groups the identifying facts of one device's firmware: device kind, SN, a type string, and
 * software and hardware versions.
 */
using ElneLia.Common;
using System;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class FirmWareBasicInfo
    {
        public DEVICE Device { get; set; }
        public string SN { get; set; }
        public string Type { get; set; }

        public string SoftwareVersion { get; set; }

        public string HardwareVersion { get; set; }

    }
}
