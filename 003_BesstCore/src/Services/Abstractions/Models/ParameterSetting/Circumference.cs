using ReactiveUI.Fody.Helpers;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public class Circumference : ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// Name is a float like Value, not display text.
        /// </summary>
        [Reactive]
        public float Name { get; set; }
        [Reactive]
        public float Value { get; set; }
    }
}
