using System.ComponentModel;

namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// 自检车架和检查车架的类型
    /// </summary>
    public enum ObjectRecordType
    {
        /// <summary>
        /// 编辑存储
        /// </summary>
        [Description("编辑")]
        EDIT = 1,
        /// <summary>
        /// 上传存储
        /// </summary>
        [Description("更新")]
        UPDATE = 2,
    }
}
