/*
 * Holds one assist power setting for binding, and every property raises change notification
 * through its generated [Reactive] setter.
 */
using ReactiveUI.SourceGenerators;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public partial class AssistPower : ReactiveUI.ReactiveObject
    {
        [Reactive]
        public partial int Width { get; set; }
        [Reactive]
        public partial string Name { get; set; }
        [Reactive]
        public partial int Index { get; set; }
        [Reactive]
        public partial int Controller { get; set; }
        /// <summary>
        /// Min and Max are double while Value and OldValue are int, so any range check between them
        /// compares an int widened to double.
        /// </summary>
        [Reactive]
        public partial double Min { get; set; }
        [Reactive]
        public partial double Max { get; set; }
        [Reactive]
        public partial int Value { get; set; }
        [Reactive]
        public partial int OldValue { get; set; }
        [Reactive]
        public partial bool IsShow { get; set; }
    }
}
