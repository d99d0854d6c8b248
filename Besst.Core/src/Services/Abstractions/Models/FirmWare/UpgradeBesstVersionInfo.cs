/*
 * One page-shaped result. The content list holds ContentItem records, each with name, filename,
 * version, size, hash, checksum, date, remark, download URL and an int type. The sort list holds
 * SortItem records whose fields are all strings, including descending and ascending. The counts
 * are ints, while first and last are strings, so any true/false meaning must be parsed from text.
 */
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class UpgradeBesstVersionInfo
    {
        public List<ContentItem> content { get; set; }
        public string last { get; set; }
        public int totalElements { get; set; }
        public int totalPages { get; set; }
        public List<SortItem> sort { get; set; }
        public string first { get; set; }
        public int numberOfElements { get; set; }
        public int size { get; set; }
        public int number { get; set; }
    }

    public class ContentItem
    {
        public string firmwareName { get; set; }
        public string filename { get; set; }
        public string version { get; set; }
        public string fileSize { get; set; }
        public string sha256 { get; set; }
        public string checkSum { get; set; }
        public string publishDate { get; set; }
        public string remark { get; set; }
        public string downloadUrl { get; set; }
        public int type { get; set; }
    }

    public class SortItem
    {
        public string direction { get; set; }
        public string property { get; set; }
        public string ignoreCase { get; set; }
        public string nullHandling { get; set; }
        public string descending { get; set; }
        public string ascending { get; set; }
    }
}
