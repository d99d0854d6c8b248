using ElneLia.Common;
using System;

namespace Besst.Core.Services.Abstractions.FirmWares
{
    ///<summary>
    /// 更新UI提示语
    ///</summary>
    public class UpdateDownTextEventArgs : EventArgs
    {
        ///<summary>
        /// 类型
        ///</summary>
        public int Type { get; set; }

        ///<summary>
        /// 提示语
        ///</summary>
        public string DownText { get; set; }

        ///<summary>
        /// 设备信息
        ///</summary>
        public DEVICE Device { get; set; }
    }
}
