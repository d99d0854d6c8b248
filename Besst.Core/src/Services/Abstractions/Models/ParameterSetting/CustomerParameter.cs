/*
 * Holds a bindable, selectable parameter entry that carries a list of CustomerParmeterInfo items.
 */
using ReactiveUI.SourceGenerators;
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public partial class CustomerParameter:ReactiveUI.ReactiveObject
    {
        [Reactive]
        public partial string Name { get; set; }
        [Reactive]
        public partial int Index { get; set; }
        [Reactive]
        public partial int Controller { get; set; }
        [Reactive]
        public partial bool IsSelected { get; set; }
        /// <summary>
        /// This is a plain List, so assigning a new list notifies bindings but adding or removing
        /// items in place does not.
        /// </summary>
        [Reactive]
        public partial List<CustomerParmeterInfo> CustomerParmeterInfoes { get; set; }
    }
}
