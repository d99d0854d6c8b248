using ElneLia;
using ElneLia.BasePacket;
using Besst.Core.Services.CanDataAnalysis.CanResponseEntity;
using Besst.Core.Services.CanResponse.CanDataStruct;
using System.Threading.Tasks;

namespace Besst.Core.Services.Abstractions.CanResponse
{
    /// <summary>
    /// Writes settings and commands to the controller over the CAN bus. setParam1, setParam2 and
    /// setCustomerParam take the original hex values read from the device along with the new
    /// settings, so the matching read must come before the write. setParam2 also needs the
    /// start-angle conversion factor and whether the controller is independent. setParam1 and
    /// setCustomerParam return a SetResult, and every other write returns only a bool.
    /// resetPassWord with no argument resets the password; the overload with a string resets the
    /// authorization code to that value.
    /// </summary>
    public interface ICanWriteService
    {
        #region 清除ODO
        /// <summary>
        /// 清除ODO
        /// </summary>
        /// <returns></returns>
        Task<bool> setODO(string data);
        #endregion

        #region 绑卡
        /// <summary>
        /// 绑卡
        /// </summary>
        /// <returns></returns>
        Task<bool> setBindCard();
        #endregion

        #region 清除服务信息
        /// <summary>
        /// 清除主里程
        /// </summary>
        Task<bool> setClearService(int mainMile);
        #endregion

        #region 设置轮径
        /// <summary>
        /// 设置轮径
        /// </summary>
        /// <param name="speedLimit">限速</param>
        /// <param name="wheelDiam">轮径</param>
        /// <param name="wheelSize">轮胎尺寸</param>
        /// <param name="permission">授权码</param>
        /// <returns></returns>
        Task<bool> setWheel(string speedLimit, string wheelDiam, string wheelSize, string permission);
        #endregion

        #region 设置参数一
        /// <summary>
        /// 设置参数1
        /// </summary>
        Task<SetResult> setParam1(string originHex, ParamSetting1 paramSetting1, string permission);
        #endregion

        #region 设置参数二
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="originHex">原始参数</param>
        /// <param name="paramSetting2">设置信息</param>
        /// <param name="startupAngleConversion">起步角度转换参数</param>
        /// <param name="IsIndependentControl">是否是独立控制器</param>
        /// <param name="permission">授权码</param>
        Task<bool> setParam2(string originHex, ParamSetting2 paramSetting2, double startupAngleConversion, bool IsIndependentControl, string permission);
        #endregion

        #region 客户参数
        /// <summary>
        /// 设置客户参数
        /// </summary>
        /// <param name="originHexCurrent">电流参数原始值</param>
        /// <param name="originHexStartAccAndRatio">起步加速度和助力比参数原始值</param>
        /// <param name="paramSetting">参数设置信息</param>
        /// <returns></returns>
        Task<SetResult> setCustomerParam(string originHexCurrent, string originHexStartAccAndRatio, CustomerParamSetting paramSetting, string permission);
        #endregion

        #region 扭矩标定
        /// <summary>
        /// 扭矩标定
        /// </summary>
        /// <returns></returns>
        Task<bool> setTorqueCalib();
        #endregion

        #region 控制器标定
        /// <summary>
        /// 控制器标定
        /// </summary>
        /// <returns></returns>
        Task<bool> setControllerCalib();
        #endregion

        #region 密码重置
        /// <summary>
        /// 密码重置
        /// </summary>
        /// <returns></returns>
        Task<bool> resetPassWord();

        /// <summary>
        /// 重置授权码
        /// </summary>
        /// <returns></returns>
        Task<bool> resetPassWord(string password);
        #endregion

        #region 参数重置
        /// <summary>
        /// 参数重置
        /// </summary>
        /// <returns></returns>
        Task<bool> resetParam(string data);
        #endregion

        #region 设置权限
        /// <summary>
        /// 设置权限
        /// </summary>
        /// <returns></returns>
        Task<bool> setPermission(string data);
        #endregion
    }
}
