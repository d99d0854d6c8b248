using System.Threading.Tasks;

namespace Besst.Core.Services.Environment.Interfaces
{
    /// <summary>
    /// 进程服务
    /// </summary>
    public interface IProcessService
    {
        /// <summary>
        /// 开启进程
        /// </summary>
        /// <param name="command"></param>
        /// <param name="arguments"></param>
        void Run(string command, string arguments);

        /// <summary>
        /// 执行并且返回输出
        /// </summary>
        /// <param name="command"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        Task<string> ExecuteAndGetOutputAsync(string command, string arguments);
    }
}
