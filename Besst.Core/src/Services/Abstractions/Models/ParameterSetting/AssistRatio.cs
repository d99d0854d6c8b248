/*
 * Holds one assist ratio setting for binding, with the same shape as the assist power model, and
 * every property notifies through its generated setter.
 */
using ReactiveUI.SourceGenerators;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public partial class AssistRatio : ReactiveUI.ReactiveObject
    {
        [Reactive]
        public partial int Width { get; set; }
        [Reactive]
        public partial string Name { get; set; }
        [Reactive]
        public partial int Index { get; set; }
        [Reactive]
        public partial int Controller { get; set; }
        [Reactive]
        public partial double Min { get; set; }
        [Reactive]
        public partial double Max { get; set; }
        /// <summary>
        /// OldValue is a separate property, and nothing in the class copies Value into it, so
        /// setting Value leaves OldValue unchanged.
        /// </summary>
        [Reactive]
        public partial int Value { get; set; }
        [Reactive]
        public partial int OldValue { get; set; }
        [Reactive]
        public partial bool IsShow { get; set; }
    }
}
