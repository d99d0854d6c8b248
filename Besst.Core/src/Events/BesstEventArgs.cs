/*
 * An event argument that carries one read-only value of any type. The dialog handler returns a
 * Task, so a raiser such as the firmware page can await the dialog.
 */
using System;
using System.Threading.Tasks;
using Besst.Core.Services.Abstractions.Models.Dialogs;

namespace Besst.Events
{
    public class BesstEventArgs<T> : EventArgs
    {
        public BesstEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// 子页面请求主窗口打开或关闭弹窗
    /// </summary>
    public delegate Task OpenDialogEventHandler(object sender, BesstEventArgs<MainDialogModel> e);
}
