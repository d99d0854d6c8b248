using System;
using System.Collections.Generic;



namespace Besst.Core.Services.Abstractions.Models.Dialogs
{
    ///<summary>
    /// Main Dialog 数据模型
    ///</summary>
    public class MainDialogModel
    {
        public string Identity { get; set; }

        /// <summary>
        /// A callback taking a bool; it is null unless the caller sets one.
        /// </summary>
        public Action<bool> ActionResult { get; set; }

        ///<summary>
        ///Message Url
        ///</summary>
        public string Message { get; set; }

        ///<summary>
        ///是否需要关闭当前的Dialog
        ///</summary>
        public bool IsNeedClose { get; set; } = false;

        public string Model { get; set; }

        ///<summary>
        ///自动关闭的时长
        ///</summary>
        public double? AutoCloseTime { get; set; } = null;

        /// <summary>
        /// Starts null, because no list is created here.
        /// </summary>
        public List<string> DataList { get; set; }

    }
}
