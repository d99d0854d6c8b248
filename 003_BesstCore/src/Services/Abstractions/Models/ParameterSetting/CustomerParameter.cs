using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    public class CustomerParameter:ReactiveUI.ReactiveObject
    {
        [Reactive]
        public string Name { get; set; }
        [Reactive]
        public int Index { get; set; }
        [Reactive]
        public int Controller { get; set; }
        [Reactive]
        public bool IsSelected { get; set; }
        /// <summary>
        /// This is a List, not an ObservableCollection: only replacing the list notifies, while
        /// adding or removing items does not.
        /// </summary>
        [Reactive]
        public List<CustomerParmeterInfo> CustomerParmeterInfoes { get; set; }
    }
}
