/*
 * Holds the values for adding one authorization record: device, name, hardware and software
 * versions, an AuthStatus, and the Auth_ time, name, IP and MAC fields, plus a remark.
 */
using ElneLia.Common;
using Besst.Core.Services.Abstractions.Models.Enums;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class AddProAuthInput
    {
        public DEVICE Device { get; set; }
        public string Name { get; set; }
        public string HardwareVersion { get; set; }

        public string SoftwareVersion { get; set; }

        public AuthStatus Status { get; set; }

        /// <summary>
        /// Nullable, so a record may carry no user id.
        /// </summary>
        public long? SysBFUserId { get; set; }

        public long Auth_Time { get; set; }

        public string Auth_Name { get; set; }

        public string Auth_Ip { get; set; }

        public string Auth_Mac { get; set; }

        public string Remark { get; set; }
    }
}
