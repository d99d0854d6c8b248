/*
 * Models one page of a paged firmware listing: Content holds that page's entries, and the other
 * fields give the page's position and the totals across all pages.
 */
using System;
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class CloudFirmWareBinInfoByList
    {
        public List<Content> Content { get; set; }
        public int TotalPages { get; set; }
        public int TotalElements { get; set; }
        public bool Last { get; set; }
        public int Number { get; set; }
        public int Size { get; set; }
        public bool First { get; set; }
        public int NumberOfElements { get; set; }
    }

    public class Content
    {
        public string FirmwareName { get; set; }
        public string Filename { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Nullable, so an entry may arrive without a file size.
        /// </summary>
        public long? FileSize { get; set; }
        public string Sha256 { get; set; }
        public string CheckSum { get; set; }
        /// <summary>
        /// Kept as a string; no date parsing happens in this type.
        /// </summary>
        public string PublishDate { get; set; }
        public string Remark { get; set; }
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Nullable int, unlike the string Type in CloudBinInfo.
        /// </summary>
        public int? Type { get; set; }
        public string Hardware { get; set; }
        public string Software { get; set; }
    }
}
