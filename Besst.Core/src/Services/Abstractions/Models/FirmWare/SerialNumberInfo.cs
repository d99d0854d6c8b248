/*
 * Pairs a serial number string with its DEVICE value.
 */
using ElneLia.Common;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class SerialNumberInfo
    {
        public string SerialNumber { get; set; }
        public DEVICE Device { get; set; }
    }
}
