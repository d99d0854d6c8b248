/*
 * Request model holding a Token and six separate serial-number strings, one field per kind, each
 * set on its own.
 */
namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class GetBinFileRequest
    {
        public string Token { get; set; }
        public string SR_SN { get; set; }
        public string DP_SN { get; set; }
        public string BT_SN { get; set; }
        public string CR_SN { get; set; }
        public string IOT_SN { get; set; }
        public string BST_SN { get; set; }
    }
}
