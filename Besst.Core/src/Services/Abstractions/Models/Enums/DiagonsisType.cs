/*
 * Marks a diagnosis entry as a defect or an error code, each with display text in its Description
 * attribute.
 */
using System.ComponentModel;

namespace Besst.Core.Services.Abstractions.Models.Enums
{
    /// <summary>
    /// No member is 0, so an unset value matches neither.
    /// </summary>
    public enum DiagonsisType
    {
        /// <summary>
        /// 缺陷
        /// </summary>
        [Description("缺陷")]
        Defect = 1,
        /// <summary>
        /// 错误码
        /// </summary>
        [Description("错误码")]
        Error = 2,
    }
}
