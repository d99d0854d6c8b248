/*
 * Event data with a Total and an Upload count; the class neither checks them nor computes any
 * ratio.
 */
using System;

namespace Besst.Core.Services.Abstractions.FirmWares
{
    public class UpdateFromLocalToBeestEventArgs : EventArgs
    {
        ///<summary>
        /// 总数
        ///</summary>
        public int Total { get; set; }

        ///<summary>
        /// 上传
        ///</summary>
        public int Upload { get; set; }
    }
}
