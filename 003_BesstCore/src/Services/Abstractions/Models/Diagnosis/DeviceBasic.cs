using System.Runtime.CompilerServices;
using ReactiveUI;
using ElneLia.Common;
using ReactiveUI.Fody.Helpers;

namespace Besst.Core.Services.Abstractions.Models.Diagnosis
{
    /// <summary>
    /// Bindable state of one device. Only members marked [Reactive] raise change notices.
    /// </summary>
    public class DeviceBasic : ReactiveObject
    {
        public string ImagePath { get; set; }

        [Reactive]
        public string Name { get; set; }

        [Reactive]
        public string SerialNumber { get; set; }

        [Reactive]
        public string SoftwareVersion { get; set; }

        [Reactive]
        public string HardwareVersion { get; set; }

        [Reactive]
        public string DeviceType { get; set; }

        [Reactive]
        public string IOTMAC { get; set; }

        [Reactive]
        public string IOTIMEI { get; set; }

        [Reactive]
        public DEVICE Device { get; set; }


        /// <summary>
        /// TotalMileage, SpeedLimit, WheelSize, WheelDiam and ImagePath above are plain properties,
        /// so changing them later does not refresh bound views.
        /// </summary>
        public string TotalMileage { get; set; }

        public string SpeedLimit { get; set; }

        public string WheelSize { get; set; }

        public string WheelDiam { get; set; }

        [Reactive]
        public bool IsSelected { get; set; }

        [Reactive]
        public bool IsReaded { get; set; }

        [Reactive]
        public bool ReadResult { get; set; }

        [Reactive]
        public string ReadStatus { get; set; }

        [Reactive]
        public int ReadDeviceInfoProgress { get; set; }

        [Reactive]
        public bool DeviceInfoIsReading { get; set; }

        [Reactive]
        public string InfoImagePath { get; set; }

        /// <summary>
        /// Sort, Union and No are also plain properties without change notices.
        /// </summary>
        public int Sort { get; set; }

        public string Union { get; set; }

        public int No { get; set; }

        [Reactive]
        public bool IsAuth { get; set; }

        [Reactive]
        public bool IsIOT { get; set; }

        [Reactive]
        public bool IsBat { get; set; }

        [Reactive]
        public string BatRMFCC { get; set; }

        [Reactive]
        public string BatHL { get; set; }
    }
}
