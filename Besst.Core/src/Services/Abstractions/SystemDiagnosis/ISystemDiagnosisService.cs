using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Besst.Core.Services.Abstractions.SystemDiagnosis
{
    /// <summary>
    /// 系统诊断服务
    /// </summary>
    public interface ISystemDiagnosisService : IDriverService
    {
        /// <summary>
        /// 云获取错误码
        /// </summary>
        /// <returns></returns>
        Task<CloudErrorCode> GetErrorCodeFromCloud();
        /// <summary>
        /// 保存云错误码
        /// </summary>
        /// <param name="errorInfos"></param>
        /// <returns></returns>
        Task<bool> SaveCloudErrorCode(List<ErrorInfo> errorInfos);
        /// <summary>
        /// 获取错误码列表
        /// </summary>
        /// <returns></returns>
        Task<ObservableCollection<ErrorCode>> GetErrorCodeList();
        /// <summary>
        /// 根据语言类型云获取错误码
        /// </summary>
        /// <returns></returns>
        Task<CloudErrorCodeByLanguage> GetAllErrorCodeFromCloudBySingle(string language);

        /// <summary>
        /// 获取所有的错误信息获取
        /// </summary>
        /// <returns></returns>
        Task<ObservableCollection<ErrorCode>> GetAllErrorCodeListBySingle();

        /// <summary>
        /// 拉取所有错误码
        /// </summary>
        /// <returns></returns>
        Task<AllCloudErrorCode> GetAllErrorCodeFromCloud();

        /// <summary>
        /// 保存所有错误码
        /// </summary>
        /// <param name="errorInfos"></param>
        /// <returns></returns>
        Task<bool> SaveAllCloudErrorCode(List<AllErrorInfo> errorInfos);

        /// <summary>
        /// 获取所有错误码Info
        /// </summary>
        /// <returns></returns>
        Task<ObservableCollection<ErrorCode>> GetAllErrorCodeList(string language);
        /// <summary>
        /// 保存本地到DB
        /// </summary>
        /// <returns></returns>
        Task<bool> SaveReport(string sn, string defect, JObject reportDataObj, MechanicalDiagnosisInfo mechanicalDiagnosisInfo);
        /// <summary>
        /// 同步Report
        /// </summary>
        /// <returns></returns>
        Task<bool> SyncReport();
        /// <summary>
        /// 保存diagnosisInfo
        /// </summary>
        /// <returns></returns>
        Task<List<Besst.Core.DataAccess.Models.DiagnosisData>> SaveDiagnosisInfo(MechanicalDiagnosisInfo mechanicalDiagnosisInfo);
        /// <summary>
        /// 根据sn查询
        /// </summary>
        /// <returns></returns>
        Task<Besst.Core.Services.Abstractions.Models.SystemDiagnosis.BikeData> GetBikeId(string sn);
    }
}
