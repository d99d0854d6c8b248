using ReactiveUI.Fody.Helpers;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public class AssistPower : ReactiveUI.ReactiveObject
    {
        [Reactive]
        public int Width { get; set; }
        [Reactive]
        public string Name { get; set; }
        [Reactive]
        public int Index { get; set; }
        [Reactive]
        public int Controller { get; set; }
        [Reactive]
        public double Min { get; set; }
        [Reactive]
        public double Max { get; set; }
        /// <summary>
        /// Value and OldValue are int while Min and Max are double, so the bounds can hold
        /// fractions the value cannot.
        /// </summary>
        [Reactive]
        public int Value { get; set; }
        [Reactive]
        public int OldValue { get; set; }
        [Reactive]
        public bool IsShow { get; set; }
    }
}
