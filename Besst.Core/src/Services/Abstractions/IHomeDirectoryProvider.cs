/*
 * Exposes the path of the application's home directory as a string.
 */
namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 应用程序根目录路径
    /// </summary>
    public interface IHomeDirectoryProvider
    {
        string HomeDirectoryPath { get; }
    }
}
