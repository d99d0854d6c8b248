using System.Collections.Generic;
using System.IO;

namespace Besst.Core.Services.Environment.Interfaces
{
    /// <summary>
    /// 环境目录服务
    /// </summary>
    public interface IEnvironmentDirectoryService
    {
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="directory"></param>
        void CreateDirectory(string directory);

        /// <summary>
        /// 递归遍历指定文件夹下的文件
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        IEnumerable<string> EnumerateFilesRecursively(string directory);

        /// <summary>
        /// 递归遍历指定文件夹下的文件夹
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        IEnumerable<string> EnumerateDirectoriesRecursively(string directory);


        /// <summary>
        /// 递归遍历指定文件夹下的所有文件和文件夹
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        IEnumerable<string> EnumerateFileSystemEntriesRecursively(string directory);

        /// <summary>
        /// 获取文件夹信息
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        DirectoryInfo GetDirectory(string directory);

        /// <summary>
        /// 获得所有的文件夹
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        string[] GetDirectories(string directory);

        /// <summary>
        /// 检查文件夹是否存在
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        bool CheckIfExists(string directory);


        /// <summary>
        /// 获得当前的文件夹
        /// </summary>
        /// <returns></returns>
        string GetCurrentDirectory();

        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="sourceDirectory"></param>
        /// <param name="destinationDirectory"></param>
        void Move(string sourceDirectory, string destinationDirectory);

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <param name="recursive"></param>
        void Delete(string path, bool recursive);
    }
}
