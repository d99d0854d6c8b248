/*
 * A bindable model of one device. ReactiveUI's source generator implements each [Reactive] partial
 * property so that setting it raises a change notification, and views follow name, version,
 * selection and read-progress state this way. The plain auto-properties raise nothing: ImagePath,
 * the mileage, speed and wheel strings, Sort, Union and No. A view bound to them will not refresh
 * when they change after binding.
 */
using System.Runtime.CompilerServices;
using ReactiveUI;
using ElneLia.Common;
using ReactiveUI.SourceGenerators;

namespace Besst.Core.Services.Abstractions.Models.Diagnosis
{
    public partial class DeviceBasic : ReactiveObject
    {
        /// <summary>
        /// Plain property: unlike InfoImagePath, changing it raises no notification.
        /// </summary>
        public string ImagePath { get; set; }

        [Reactive]
        public partial string Name { get; set; }

        [Reactive]
        public partial string SerialNumber { get; set; }

        [Reactive]
        public partial string SoftwareVersion { get; set; }

        [Reactive]
        public partial string HardwareVersion { get; set; }

        [Reactive]
        public partial string DeviceType { get; set; }

        [Reactive]
        public partial string IOTMAC { get; set; }

        [Reactive]
        public partial string IOTIMEI { get; set; }

        [Reactive]
        public partial DEVICE Device { get; set; }


        public string TotalMileage { get; set; }

        public string SpeedLimit { get; set; }

        public string WheelSize { get; set; }

        public string WheelDiam { get; set; }

        [Reactive]
        public partial bool IsSelected { get; set; }

        [Reactive]
        public partial bool IsReaded { get; set; }

        [Reactive]
        public partial bool ReadResult { get; set; }

        [Reactive]
        public partial string ReadStatus { get; set; }

        [Reactive]
        public partial int ReadDeviceInfoProgress { get; set; }

        [Reactive]
        public partial bool DeviceInfoIsReading { get; set; }

        [Reactive]
        public partial string InfoImagePath { get; set; }

        /// <summary>
        /// Sort, Union and No are plain properties with no notification; Sort and No default to 0.
        /// </summary>
        public int Sort { get; set; }

        public string Union { get; set; }

        public int No { get; set; }

        [Reactive]
        public partial bool IsAuth { get; set; }

        [Reactive]
        public partial bool IsIOT { get; set; }

        [Reactive]
        public partial bool IsBat { get; set; }

        [Reactive]
        public partial string BatRMFCC { get; set; }

        [Reactive]
        public partial string BatHL { get; set; }
    }
}
