using ReactiveUI.SourceGenerators;
using System;

namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    /// <summary>
    /// Row model for one diagnosis entry; [Reactive] properties raise change notifications for
    /// bindings.
    /// </summary>
    public partial class DiagnosisItem:ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// Not [Reactive], so setting ImagePath does not notify bindings.
        /// </summary>
        public string ImagePath { get; set; }
        [Reactive] public partial string Name { get; set; }
        [Reactive] public partial bool IsNormal { get; set; }
        [Reactive] public partial bool IsFail { get; set; }
        [Reactive] public partial int Sort { get; set; }
        [Reactive] public partial bool IsSelected { get; set; }
        [Reactive] public partial bool BrakeIndicator { get; set; }
        [Reactive] public partial bool HeadLightIndicator { get; set; }
        [Reactive] public partial bool HeadLightCommunicationState { get; set; }
        [Reactive] public partial bool HeadLightState { get; set; }
        [Reactive] public partial string CurrentGear { get; set; }
        /// <summary>
        /// Live readings are held as strings, not numbers, so no arithmetic happens on them here.
        /// </summary>
        [Reactive] public partial string CurrentSpeed { get; set; }
        [Reactive] public partial string CurrentCandence { get; set; }
        [Reactive] public partial string CurrentVoltage { get; set; }
        [Reactive] public partial string RealTimeCurrent { get; set; }
        [Reactive] public partial int No { get; set; }
        /// <summary>
        /// Plain property: setting IsReaded raises no change notification.
        /// </summary>
        public bool IsReaded { get; set; }
    }


    /// <summary>
    /// Selection flags, one per component group.
    /// </summary>
    public class DiagnosisParts : ICloneable
    {
        public bool IsHMISelected { get; set; }
        public bool IsControlSelected { get; set; }
        public bool IsBatterySelected { get; set; }
        public bool IsSensorSelected { get; set; }

        public bool IsBrakeSelected { get; set; }

        public bool IsHeadLightSelected { get; set; }

        public bool IsGearModeSelected { get; set; }

        public bool IsSpeedSingalSelected { get; set; }

        public bool IsPedalSensorSelected { get; set; }

        public bool IsWalkAssistanceSelected { get; set; }

        public bool IsMotorSelected { get; set; }

        public bool IsIOTSelected { get; set; }
   
        /// <summary>
        /// Every property is a bool, so the MemberwiseClone copy shares no state with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

}
