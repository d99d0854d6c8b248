using ReactiveUI.Fody.Helpers;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public class AssistRatio : ReactiveUI.ReactiveObject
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
        /// Value and OldValue are whole numbers, but the Min and Max bounds are double and may
        /// carry fractions.
        /// </summary>
        [Reactive]
        public int Value { get; set; }
        [Reactive]
        public int OldValue { get; set; }
        [Reactive]
        public bool IsShow { get; set; }
    }
}
