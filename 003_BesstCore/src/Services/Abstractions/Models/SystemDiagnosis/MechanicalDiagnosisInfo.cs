using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;

namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    public class MechanicalDiagnosisInfo:ReactiveUI.ReactiveObject
    {
        [Reactive]
        public string Problem { get; set; }
        /// <summary>
        /// Replacing a collection notifies; adding or removing items is reported only through the
        /// collection's own CollectionChanged.
        /// </summary>
        [Reactive]
        public ObservableCollection<FirmWareInfo> FirmWareInfos { get; set; }
        [Reactive]
        public ObservableCollection<FirmWareErrorCode> FirmWareErrorCodes { get; set; }
        [Reactive]
        public bool HasImage { get; set; }
        [Reactive]
        public ObservableCollection<UploadFileInfo> ImageList { get; set; }
        [Reactive]
        public ObservableCollection<UploadFileInfo> VideoList { get; set; }
    }
}
