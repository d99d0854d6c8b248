/*
 * Models a nested cloud firmware reply: a numeric Code, and a Data object whose list holds one
 * CloudBinInfo per firmware file.
 */
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class CloudFirmWareBinInfo
    {
        public int Code { get; set; }
        public CloudData Data{ get; set; }

    }

    public class CloudData
    {
        public List<CloudBinInfo> FirmWareInfos { get; set; }
    }

    public class CloudBinInfo
    {
        public string Message { get; set; }
        public string File { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Kept as a raw long; this type fixes no time unit.
        /// </summary>
        public long Update_Time { get; set; }
        public string Version { get; set; }
        public string Release_Note { get; set; }
    }
}
