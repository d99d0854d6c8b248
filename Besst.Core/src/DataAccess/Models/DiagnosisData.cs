/*
 * Flat record of one diagnosis entry. It holds serial and version strings, a DEVICE value, a
 * report id, an optional UserId, a DiagonsisType, a Code with a ParentCode, and an occurrence
 * time.
 */
using ElneLia.Common;
using Besst.Core.Services.Abstractions.Models.Enums;
using System;

namespace Besst.Core.DataAccess.Models
{
    public class DiagnosisData
    {
        public string CTLSN { get; set; }
        public long DiagnosisReportId { get; set; }
        public string SoftwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string SN { get; set; }
        public DEVICE Device { get; set; }
        /// <summary>
        /// Nullable, so a record can exist without any user id.
        /// </summary>
        public long? UserId { get; set; }
        public DiagonsisType DiagonsisType { get; set; }
        public string Code { get; set; }
        public string ParentCode { get; set; }
        public DateTime OccurrenceTime { get; set; }
    }
}
