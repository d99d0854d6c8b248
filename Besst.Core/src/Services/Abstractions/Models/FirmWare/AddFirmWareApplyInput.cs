/*
 * Input data for a firmware application: a DEVICE value plus email, software, hardware, SN and
 * model strings, each set independently.
 */
using ElneLia.Common;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class AddFirmWareApplyInput
    {
        public DEVICE Device { get; set; }
        public string Email { get; set; }
        public string Software { get; set; }
        public string Hardware { get; set; }
        public string SN { get; set; }
        public string Model { get; set; }
    }
}
