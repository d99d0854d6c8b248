/*
 * Event data carrying two plain integer counts; nothing here keeps CurrentCount at or below
 * TotalCount.
 */
using System;

namespace Besst.Core.Services.Abstractions.FirmWares
{
    public class UpdateCloudBinFileEventArgs : EventArgs
    {
        ///<summary>
        /// 文件总数
        ///</summary>
        public int TotalCount { get; set; }

        ///<summary>
        /// 当前总数
        ///</summary>
        public int CurrentCount { get; set; }
    }
}
