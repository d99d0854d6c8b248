/*
 * Holds a bindable pair of float values, Name included, and each one notifies bindings when it is
 * set.
 */
using ReactiveUI.SourceGenerators;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public partial class Circumference : ReactiveUI.ReactiveObject
    {
        [Reactive]
        public partial float Name { get; set; }
        [Reactive]
        public partial float Value { get; set; }
    }
}
