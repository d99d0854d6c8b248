namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// bin文件目标类型
    /// </summary>
    public enum BinTargetType
    {
        /// <summary>
        /// 未知类型
        /// </summary>
        UNKNOWN_TYPE,
        /// <summary>
        /// 块
        /// </summary>
        CR_TYPE,
        /// <summary>
        /// 蓝牙
        /// </summary>
        BT_TYPE,
        /// <summary>
        /// 传感器
        /// </summary>
        SR_TYPE,
        /// <summary>
        /// 制动
        /// </summary>
        BST_TYPE,
        /// <summary>
        /// 变速
        /// </summary>
        DP_TYPE, 
        /// <summary>
        /// IOT               
        /// </summary>
        IOT_TYPE,
        /// <summary>
        /// Display板
        /// </summary>
        DBT_TYPE
    }
}
