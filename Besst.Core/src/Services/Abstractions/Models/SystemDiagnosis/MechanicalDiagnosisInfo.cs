/*
 * Gathers a bindable mechanical diagnosis: the problem text, firmware infos, error codes, and
 * uploaded image and video lists.
 */
using ReactiveUI.SourceGenerators;
using System.Collections.ObjectModel;

namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    public partial class MechanicalDiagnosisInfo:ReactiveUI.ReactiveObject
    {
        [Reactive]
        public partial string Problem { get; set; }
        [Reactive]
        public partial ObservableCollection<FirmWareInfo> FirmWareInfos { get; set; }
        [Reactive]
        public partial ObservableCollection<FirmWareErrorCode> FirmWareErrorCodes { get; set; }
        /// <summary>
        /// HasImage is a separate flag and is not computed from ImageList, so it has to be updated
        /// together with the list.
        /// </summary>
        [Reactive]
        public partial bool HasImage { get; set; }
        [Reactive]
        public partial ObservableCollection<UploadFileInfo> ImageList { get; set; }
        [Reactive]
        public partial ObservableCollection<UploadFileInfo> VideoList { get; set; }
    }
}
