using ReactiveUI.Fody.Helpers;
using System;

namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    /// <summary>
    /// Row model for one diagnosis entry; [Reactive] properties raise change notifications for
    /// bindings.
    /// </summary>
    public class DiagnosisItem:ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// Not [Reactive], so setting ImagePath does not notify bindings.
        /// </summary>
        public string ImagePath { get; set; }
        [Reactive] public string Name { get; set; }
        [Reactive] public bool IsNormal { get; set; }
        [Reactive] public bool IsFail { get; set; }
        [Reactive] public int Sort { get; set; }
        [Reactive] public bool IsSelected { get; set; }
        [Reactive] public bool BrakeIndicator { get; set; }
        [Reactive] public bool HeadLightIndicator { get; set; }
        [Reactive] public bool HeadLightCommunicationState { get; set; }
        [Reactive] public bool HeadLightState { get; set; }
        [Reactive] public string CurrentGear { get; set; }
        /// <summary>
        /// Live readings are held as strings, not numbers, so no arithmetic happens on them here.
        /// </summary>
        [Reactive] public string CurrentSpeed { get; set; }
        [Reactive] public string CurrentCandence { get; set; }
        [Reactive] public string CurrentVoltage { get; set; }
        [Reactive] public string RealTimeCurrent { get; set; }
        [Reactive] public int No { get; set; }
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
        [Reactive]
        public bool IsHMISelected { get; set; }
        [Reactive]
        public bool IsControlSelected { get; set; }
        [Reactive]
        public bool IsBatterySelected { get; set; }
        [Reactive]
        public bool IsSensorSelected { get; set; }

        [Reactive]
        public bool IsBrakeSelected { get; set; }

        [Reactive]
        public bool IsHeadLightSelected { get; set; }

        [Reactive]
        public bool IsGearModeSelected { get; set; }

        [Reactive]
        public bool IsSpeedSingalSelected { get; set; }

        [Reactive]
        public bool IsPedalSensorSelected { get; set; }

        [Reactive]
        public bool IsWalkAssistanceSelected { get; set; }

        [Reactive]
        public bool IsMotorSelected { get; set; }

        [Reactive]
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
