using System.ComponentModel;

namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// 权限状态
    /// </summary>
    public enum AuthStatus
    {
        /// <summary>
        /// 取消认证
        /// </summary>
        [Description("取消认证")]
        UNAUTH = 0,
        /// <summary>
        /// 认证
        /// </summary>
        [Description("认证")]
        AUTH = 1,
    }
}
