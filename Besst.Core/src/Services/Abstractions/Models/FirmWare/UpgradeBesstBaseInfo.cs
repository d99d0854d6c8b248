/*
 * Describes one firmware release with lowercase property names: name, version, publish date,
 * remark, download URL and sha256 string.
 */
namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class UpgradeBesstBaseInfo
    {
        public string firmwareName { get; set; }
        public string version { get; set; }
        public string publishDate { get; set; }
        public string remark { get; set; }
        public string downloadUrl { get; set; }
        public string sha256 { get; set; }
    }
}
