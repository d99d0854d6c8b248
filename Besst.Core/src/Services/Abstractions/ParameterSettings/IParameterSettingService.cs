using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using System.Threading.Tasks;

namespace Besst.Core.Services.Abstractions.ParameterSettings
{
    /// <summary>
    /// 参数设置服务
    /// </summary>
    public interface IParameterSettingService : IDriverService
    {
        /// <summary>
        /// 获取导出路径
        /// </summary>
        /// <returns></returns>
        Task<FilePathModel> GetExportFilePathFromDB();

        /// <summary>
        /// 设置导出路径到DB
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        Task<FilePathModel> SetExportFilePathToDB(string filePath);

        /// <summary>
        /// 获取导入文件地址
        /// </summary>
        /// <returns></returns>
        Task<FilePathModel> GetImportFilePathFromDB();

        /// <summary>
        /// 设置导入路径到DB
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        Task<FilePathModel> SetImportFilePathToDB(string filePath);

        /// <summary>
        /// 获取速度上线
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        Task<ParameterRemoteResult<string>> GetUpperRateLimitingAsync(string userName);
    }
}
