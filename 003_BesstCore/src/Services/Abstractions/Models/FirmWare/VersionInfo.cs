using ReactiveUI;
using ElneLia.Common;
using ReactiveUI.Fody.Helpers;
namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    /// <summary>
    /// Bindable firmware state for one device; each [Reactive] setter raises a change notice for
    /// the bound view.
    /// </summary>
    public class VersionInfo: ReactiveObject
    {
        [Reactive]
        public DEVICE Device { get; set; }
        [Reactive]
        public string VersionNumber { get; set; }
        [Reactive]
        public string Notes { get; set; }
        [Reactive]
        public string WarnNotes { get; set; }
        [Reactive]
        public string WarnNotesOriginName { get; set; }
        [Reactive]
        public string WarnNotesMatchName { get; set; }
        /// <summary>
        /// Three transfers each have their own flag, text and progress: local to Beest, Beest to
        /// FrimWare, and the cloud bin file.
        /// </summary>
        [Reactive]
        public bool FromLocalToBeestDownloading { get; set; } = false;
        [Reactive]
        public string FromLocalToBeestDownText { get; set; }
        [Reactive]
        public string FromLocalToBeestDownTextNum { get; set; }
        [Reactive]
        public int FromLocalToBeestProgress { get; set; }
        [Reactive]
        public bool FromBeestToFrimWareDownloading { get; set; } = false;
        [Reactive]
        public string FromBeestToFrimWareDownText { get; set; }
        [Reactive]
        public string FromBeestToFrimWareDownTextDevice { get; set; }
        [Reactive]
        public string FromBeestToFrimWareDownTextNum { get; set; }
        [Reactive]
        public int FromBeestToFrimWareProgress { get; set; }
        [Reactive]
        public bool CloudBinFileDownloading { get; set; } = false;
        [Reactive]
        public string CloudBinFileDownText { get; set; }
        [Reactive]
        public int CloudBinFileProgress { get; set; }
        /// <summary>
        /// Notes from checking a bin file, kept apart from the transfer texts.
        /// </summary>
        [Reactive]
        public string CheckBinFileNotes { get; set; }
    }
}
