namespace Besst.Core.Services.Environment.Interfaces
{
    /// <summary>
    /// 环境路径服务接口
    /// </summary>
    public interface IEnvironmentPathService
    {
        /// <summary>
        /// 获取文件目录名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        string GetDirectoryName(string path);

        /// <summary>
        /// 组合两个路径
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        string Combine(string path1, string path2);

        /// <summary>
        /// 获取相对的路径
        /// </summary>
        /// <param name="relativeTo"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        string GetRelativePath(string relativeTo, string path);

        /// <summary>
        /// 获得文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        string GetFileNameWithoutExtension(string path);

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        string GetFileName(string path);

        /// <summary>
        /// 获得文件后缀
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        string GetExtension(string path);
    }
}
