namespace Besst.Core.Services.Environment.Interfaces
{
    /// <summary>
    /// 环境服务
    /// </summary>
    public interface IEnvironmentService
    {
        /// <summary>
        /// 获得新的一行
        /// </summary>
        string NewLine { get; }

        /// <summary>
        /// 判断当前的是不是64为的执行环境
        /// </summary>
        bool Is64BitProcess { get; }

        /// <summary>
        /// 获得环境变量
        /// </summary>
        /// <param name="variableName"></param>
        /// <returns></returns>
        string GetEnvironmentVariable(string variableName);
    }
}
