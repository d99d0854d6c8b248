using ElneLia.Common;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;

namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    public class FirmWareInfo:ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// Device, Name, Union and Code raise no notification; only SeriesNumber and the problem
        /// list do.
        /// </summary>
        public DEVICE Device { get; set; }
        public string Name { get; set; }
        public string Union { get; set; }
        public string Code { get; set; }
        [Reactive]
        public string SeriesNumber { get; set; }
        [Reactive]
        public ObservableCollection<FirmWareProblemItem> FirmWareProblemItems { get; set; }
    }

    public class FirmWareProblemItem:ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// Title and Code are plain; only IsChecked notifies, so check boxes can bind to it.
        /// </summary>
        public string Title { get; set; }
        public string Code { get; set; }
        [Reactive]
        public bool IsChecked { get; set; }
    }


    public class FirmWareErrorCode : ReactiveUI.ReactiveObject
    {
        public int Id { get; set; }

        public string Name { get; set; }

        [Reactive]
        public bool IsChecked { get; set; }
    }

    

    public class UploadFileInfo:ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// Path notifies on change; Guid does not.
        /// </summary>
        [Reactive]
        public string Path { get; set; }
        public string Guid { get; set; }
    }
}
