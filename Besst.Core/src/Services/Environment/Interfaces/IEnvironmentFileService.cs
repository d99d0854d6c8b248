using System.IO;
using System.Threading.Tasks;

namespace Besst.Core.Services.Environment.Interfaces
{
    /// <summary>
    /// 环境文件服务接口
    /// </summary>
    public interface IEnvironmentFileService
    {
        /// <summary>
        /// 获得当前的文件信息
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        FileInfo GetFile(string file);

        /// <summary>
        /// 获得指定文件夹下的所有文件
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        string[] GetFiles(string directory);

        /// <summary>
        /// 检查文件是否存在
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        bool CheckIfExists(string filePath);

        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="oldFilePath"></param>
        /// <param name="newFilePath"></param>
        void Move(string oldFilePath, string newFilePath);

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath"></param>
        void Delete(string filePath);

        /// <summary>
        /// 写入文本
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="text"></param>
        Task WriteTextAsync(string filePath, string text);

        /// <summary>
        /// 写入字节
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="bytes"></param>
        Task WriteBytesAsync(string filePath, byte[] bytes);

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="filePath"></param>
        void Create(string filePath);

        /// <summary>
        /// 打开流去读数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        Stream OpenRead(string filePath);

        /// <summary>
        /// 打开流去写数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        Stream OpenWrite(string filePath);
    }
}
