/*
 * Describes a bin file by two enum values, its file type and its target type.
 */
using Besst.Core.Services.Abstractions.Models.Enums;

namespace Besst.Core.Services.Abstractions.FirmWares
{
    public class BinFileInfo
    {
        public BinFileType FileType { get; set; }

        public BinTargetType TargetType { get; set; }
    }
}
