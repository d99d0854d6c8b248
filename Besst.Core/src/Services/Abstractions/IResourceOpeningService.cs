/*
 * Opens a resource directly, or through a given command with arguments.
 */
namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 打开文件夹
    /// </summary>
    public interface IResourceOpeningService
    {
        void Open(string resource);

        void OpenWith(string command, string arguments, string resource);
    }
}
