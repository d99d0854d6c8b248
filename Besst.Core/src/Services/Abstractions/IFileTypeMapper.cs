/*
 * Declares a mapping from a file extension to a FileContentType value.
 */
using Besst.Core.Services.Abstractions.Models.Enums;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 文件关联真实类型
    /// </summary>
    public interface IFileTypeMapper
    {
        FileContentType GetFileType(string extension);
    }
}
