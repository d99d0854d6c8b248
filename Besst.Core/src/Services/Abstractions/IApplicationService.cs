using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.State;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 文件关联的程序
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// 获取已安装的应用信息
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ApplicationModel>> GetInstalledApplicationsAsync();

        /// <summary>
        /// 获取与文件后缀关联的已安装的应用程序
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        Task<IEnumerable<ApplicationModel>> GetAssociatedApplicationsAsync(string fileExtension);
    }
}
