namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// 是否第一次登录类型
    /// </summary>
    public enum LoginCountType : byte
    {
        /// <summary>
        /// 消费者第一次
        /// </summary>
        Customer,
        /// <summary>
        /// 经销商第一次
        /// </summary>
        Dealer,
        /// <summary>
        /// 没有权限
        /// </summary>
        NoPermission,
        /// <summary>
        /// 登录返回的账户付费类型: 继续使用, 更新付费, 新app
        /// </summary>
        ContinueUse,
        Update,
        NewApp
    }
}
