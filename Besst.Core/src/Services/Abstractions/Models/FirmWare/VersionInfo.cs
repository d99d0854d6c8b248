/*
 * A bindable firmware version record. Every property is a [Reactive] partial whose generated
 * setter raises a ReactiveUI change notification, so views update as the version, notes, warning
 * names and transfer state change. Each transfer keeps a Downloading flag, a text and an int
 * progress. FromLocalToBeest and FromBeestToFirmWare also keep a separate Num text, and
 * FromBeestToFirmWare a device text as well.
 */
using ReactiveUI;
using ElneLia.Common;
using ReactiveUI.SourceGenerators;
namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public partial class VersionInfo: ReactiveObject
    {
        [Reactive]
        public partial DEVICE Device { get; set; }
        [Reactive]
        public partial string VersionNumber { get; set; }
        [Reactive]
        public partial string Notes { get; set; }
        [Reactive]
        public partial string WarnNotes { get; set; }
        /// <summary>
        /// WarnNotesOriginName and WarnNotesMatchName are two separate strings; nothing here links
        /// them to WarnNotes.
        /// </summary>
        [Reactive]
        public partial string WarnNotesOriginName { get; set; }
        [Reactive]
        public partial string WarnNotesMatchName { get; set; }
        /// <summary>
        /// Three transfers each have their own flag, text and progress: local to Beest, Beest to
        /// FirmWare, and the cloud bin file.
        /// </summary>
        [Reactive]
        public partial bool FromLocalToBeestDownloading { get; set; }
        [Reactive]
        public partial string FromLocalToBeestDownText { get; set; }
        [Reactive]
        public partial string FromLocalToBeestDownTextNum { get; set; }
        [Reactive]
        public partial int FromLocalToBeestProgress { get; set; }
        [Reactive]
        public partial bool FromBeestToFirmWareDownloading { get; set; }
        [Reactive]
        public partial string FromBeestToFirmWareDownText { get; set; }
        [Reactive]
        public partial string FromBeestToFirmWareDownTextDevice { get; set; }
        [Reactive]
        public partial string FromBeestToFirmWareDownTextNum { get; set; }
        [Reactive]
        public partial int FromBeestToFirmWareProgress { get; set; }
        [Reactive]
        public partial bool CloudBinFileDownloading { get; set; }
        [Reactive]
        public partial string CloudBinFileDownText { get; set; }
        [Reactive]
        public partial int CloudBinFileProgress { get; set; }
        /// <summary>
        /// CheckBinFileNotes stands apart from the three transfer groups and has no flag or
        /// progress of its own.
        /// </summary>
        [Reactive]
        public partial string CheckBinFileNotes { get; set; }
    }
}
