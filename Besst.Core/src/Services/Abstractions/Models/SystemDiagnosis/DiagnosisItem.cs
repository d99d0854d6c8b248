/*
 * Provides bindable models for system diagnosis. DiagnosisItem holds one diagnosis entry with its
 * status flags and live readings, and DiagnosisParts holds one selection flag for each component.
 * Properties marked [Reactive] raise change notification from their generated setters. ImagePath
 * and IsReaded are plain auto-properties, so bindings never see them change. A DiagnosisParts
 * instance can be copied through Clone, which writes each declared flag into a new instance.
 */
using ReactiveUI.SourceGenerators;
using System;
using System.Reflection;

namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    public partial class DiagnosisItem:ReactiveUI.ReactiveObject
    {
        public string ImagePath { get; set; }
        [Reactive] public partial string Name { get; set; }
        /// <summary>
        /// IsNormal and IsFail are independent flags, and nothing here keeps them exclusive, so
        /// both can be true or both false at once.
        /// </summary>
        [Reactive] public partial bool IsNormal { get; set; }
        [Reactive] public partial bool IsFail { get; set; }
        [Reactive] public partial int Sort { get; set; }
        [Reactive] public partial bool IsSelected { get; set; }
        [Reactive] public partial bool BrakeIndicator { get; set; }
        [Reactive] public partial bool HeadLightIndicator { get; set; }
        [Reactive] public partial bool HeadLightCommunicationState { get; set; }
        [Reactive] public partial bool HeadLightState { get; set; }
        /// <summary>
        /// The live readings are stored as strings, so any formatting or units come from whatever
        /// code sets them.
        /// </summary>
        [Reactive] public partial string CurrentGear { get; set; }
        [Reactive] public partial string CurrentSpeed { get; set; }
        [Reactive] public partial string CurrentCandence { get; set; }
        [Reactive] public partial string CurrentVoltage { get; set; }
        [Reactive] public partial string RealTimeCurrent { get; set; }
        [Reactive] public partial int No { get; set; }
        public bool IsReaded { get; set; }
    }


    public partial class DiagnosisParts : ReactiveUI.ReactiveObject, ICloneable
    {
        [Reactive] public partial bool IsHMISelected { get; set; }
        [Reactive] public partial bool IsControlSelected { get; set; }
        [Reactive] public partial bool IsBatterySelected { get; set; }
        [Reactive] public partial bool IsSensorSelected { get; set; }

        [Reactive] public partial bool IsBrakeSelected { get; set; }

        [Reactive] public partial bool IsHeadLightSelected { get; set; }

        [Reactive] public partial bool IsGearModeSelected { get; set; }

        [Reactive] public partial bool IsSpeedSingalSelected { get; set; }

        [Reactive] public partial bool IsPedalSensorSelected { get; set; }

        [Reactive] public partial bool IsWalkAssistanceSelected { get; set; }

        [Reactive] public partial bool IsMotorSelected { get; set; }

        [Reactive] public partial bool IsIOTSelected { get; set; }
   
        /// <summary>
        /// The flags are copied onto a new object: a MemberwiseClone copy would share the
        /// original's change notification state and never notify its own bindings.
        /// </summary>
        public object Clone()
        {
            var copy = new DiagnosisParts();
            // DeclaredOnly limits the copy to the flags declared in this class. Inherited
            // ReactiveObject members such as Changed have no setter, and SetValue on them would
            // throw.
            foreach (var property in typeof(DiagnosisParts).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                property.SetValue(copy, property.GetValue(this));
            }
            return copy;
        }
    }

}
