using ElneLia;
using ElneLia.Common;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.Services.CanResponse.CanDataStruct;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Besst.Core.Services.Abstractions.Models.Enums.CanResponse;
using Besst.Core.Services.CanDataAnalysis.CanResponseEntity;

namespace Besst.Core.Services.Abstractions.CanResponse
{
    /// <summary>
    /// Reads data from devices on the CAN bus. Where a source and target DEVICE are both passed,
    /// they choose the sender and the receiving unit of the request. Methods that take a permission
    /// string need the authorization code before they can read the protected parameter sets:
    /// parameter set one, parameter set two, the customer parameters and the start-angle value.
    /// Many results come back as strings, and battery info comes back as a Hashtable, so callers
    /// must parse or look up the fields themselves. getCellVol takes the BMS series count as a
    /// string, while getBATStrNum returns that count as an int.
    /// </summary>
    public interface ICanReadService
    {
        #region 机电信息
        /// <summary>
        /// 获取保税车间信息(其它)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        Task<string> GetDeviceInfoAync(DEVICE source, DEVICE target, DeviceInfoEnum deviceInfo);
        #endregion

        #region 仪表信息
        /// <summary>
        /// 仪表信息
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        Task<string> GetBesstInfoAync(DEVICE source, DEVICE target, DeviceInfoEnum deviceInfo);
        /// <summary>
        /// 读电池电压
        /// </summary>
        /// <returns></returns>
        Task<int> GetCTLVoltage();
        #endregion

        #region 当前软硬件版本
        /// <summary>
        /// 当前软硬件版本
        /// </summary>
        Task<DeviceBasicInfo> ReadDeviceBasicInfo(DEVICE target);
        /// <summary>
        /// 机电硬件版本信息
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        Task<string> ReadDeviceHardVersionInfo(DEVICE target);
        /// <summary>
        /// 机电软硬件版本信息
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        Task<DeviceBasicInfo> ReadDeviceSoftAndHardVersionInfo(DEVICE target);
        #endregion

        #region 读电量信息、总里程
        /// <summary>
        /// 获取电量信息
        /// </summary>
        /// <returns></returns>
        Task<Hashtable> GetBatteryInfoAync();
        /// <summary>
        /// 总里程
        /// </summary>
        /// <returns></returns>
        Task<string> GetTotalMileageAync();
        #endregion

        #region 读参数一信息
        /// <summary>
        /// 参数信息设置一
        /// </summary>
        /// <param name="permission">授权码</param>
        /// <returns></returns>
        Task<ParamSetting1> getParamInfo1(string permission);
        #endregion

        #region 读参数二信息
        /// <summary>
        /// 读取起步功率电流
        /// </summary>
        /// <returns></returns>
        Task<ParamSetting2> getStartAngleAsync(string permission);
        #endregion

        #region 读ODO信息
        /// <summary>
        /// 读取ODO信息
        /// </summary>
        Task<ODO> getODO();
        #endregion

        #region 读取服务信息
        /// <summary>
        /// 读服务信息
        /// </summary>
        /// <returns>服务信息</returns>
        Task<string> getServiceMile();
        #endregion

        #region 读取自定义参数
        /// <summary>
        /// 获取客户参数
        /// </summary>
        /// <param name="permission">授权码</param>
        Task<CustomerParamSetting> getCustomerParamter(string permission);
        #endregion

        #region 读取起步功率电流转换值
        /// <summary>
        /// 获取起步角度对应起步值
        /// </summary>
        /// <returns></returns>
        Task<string> getStartAngleValue(string permission);
        #endregion

        #region 读git版本
        /// <summary>
        /// 获取git版本
        /// </summary>
        /// <returns></returns>
        Task<string> getGit();
        #endregion

        #region BMS
        /// <summary>
        /// 读取BMS串数
        /// </summary>
        Task<int> getBATStrNum();
        /// <summary>
        /// 读取单片电池电压
        /// </summary>
        Task<List<int>> getCellVol(string strNum);
        #endregion
    }
}
