using System;

namespace Besst.Core
{
    /// <summary>
    /// besst-user信息相关
    /// </summary>
    public static class BesstInfo
    {
        #region app-version
        /// <summary>
        /// 当前版本
        /// </summary>
        public const string Version = "2.0.2";
        /// <summary>
        /// 当前版本号的日期版本
        /// </summary>
        public const string VersionDate = "2023.06.19";
        #endregion

        #region BuildForArm
        /// <summary>
        /// true：编译ARM版  false：编译X64
        /// </summary>
        public const bool BuildForArm = false;
        #endregion

        #region BesstUpdater
        /// <summary>
        /// 更新公钥
        /// </summary>
        public const string BesstUpdatePubKey = "VZHqgOFGjl1tF8MsRX8uTibfNf9D8c4ZGrf8dfFOoHg=";
        #endregion
    }


    /// <summary>
    /// Every member is const, so its value is copied into calling assemblies at compile time;
    /// changing a value here needs those callers rebuilt. The action paths have no leading slash
    /// and BesstManageApi ends with one, so joining them needs no extra separator.
    /// </summary>
    public static class BesstManageService
    {
        /// <summary>
        /// 请求超时时间
        /// </summary>
        public const int Timeout = 10000;
        /// <summary>
        /// url跟路径
        /// </summary>
        public const string BesstManageApi = "http://manage-api.example:9899/";

        #region Methods
        /// <summary>
        /// php方式请求(添加诊断授权)
        /// </summary>
        public const string AddProAuthsAction = "sysProAuth/addsV2";
        /// <summary>
        /// php方式请求(验证诊断授权)
        /// </summary>
        public const string VerifyProAuthsAction = "sysProAuth/verifyV2";
        /// <summary>
        /// php方式请求(添加报表文件)
        /// </summary>
        public const string AddDiagonsisReportsAction = "sysDiagonsisReport/adds";
        /// <summary>
        /// php方式请求(添加固件升级记录)
        /// </summary>
        public const string AddFirmWareApplysAction = "FirmWareApply/adds";
        /// <summary>
        /// php方式请求(获取用户上限授权)
        /// </summary>
        public const string UpperRateLimitingAction = "userLimit/getUpperValue";
        #endregion
    }
}
