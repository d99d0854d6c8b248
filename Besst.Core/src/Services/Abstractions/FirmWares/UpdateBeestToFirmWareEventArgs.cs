/*
 * Event data for a Beest-to-firmware transfer: an integer percentage, a status text, and an
 * integer buffer length.
 */
using System;

namespace Besst.Core.Services.Abstractions.FirmWares
{
    public class UpdateBeestToFirmWareEventArgs : EventArgs
    {
        ///<summary>
        /// 进度条百分比
        ///</summary>
        public int Progress { get; set; }

        ///<summary>
        /// 进度条
        ///</summary>
        public string ProcessStatus { get; set; }
		
		
        public int BinFileBuffLength { get; set; }
    }
}
