/*
 * Provides bindable models for firmware diagnosis: per-device firmware info with its problem
 * items, selectable error codes, and uploaded file entries. Only the [Reactive] properties notify
 * bindings. Fields such as Name, Code and Guid are plain, so changes to them are not announced.
 */
using ElneLia.Common;
using ReactiveUI.SourceGenerators;
using System.Collections.ObjectModel;

namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    public partial class FirmWareInfo:ReactiveUI.ReactiveObject
    {
        public DEVICE Device { get; set; }
        public string Name { get; set; }
        public string Union { get; set; }
        public string Code { get; set; }
        [Reactive]
        public partial string SeriesNumber { get; set; }
        /// <summary>
        /// Replacing the collection notifies through this property, while adding or removing items
        /// is announced by the ObservableCollection itself.
        /// </summary>
        [Reactive]
        public partial ObservableCollection<FirmWareProblemItem> FirmWareProblemItems { get; set; }
    }

    public partial class FirmWareProblemItem:ReactiveUI.ReactiveObject
    {
        public string Title { get; set; }
        public string Code { get; set; }
        [Reactive]
        public partial bool IsChecked { get; set; }
    }


    public partial class FirmWareErrorCode : ReactiveUI.ReactiveObject
    {
        public int Id { get; set; }

        public string Name { get; set; }

        [Reactive]
        public partial bool IsChecked { get; set; }
    }

    

    public partial class UploadFileInfo:ReactiveUI.ReactiveObject
    {
        [Reactive]
        public partial string Path { get; set; }
        public string Guid { get; set; }
    }
}
