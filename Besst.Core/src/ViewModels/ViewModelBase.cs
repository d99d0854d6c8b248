/*
 * Base view model that inherits ReactiveObject's property-change notification and adds no members.
 */
using ReactiveUI;

namespace Besst.Core.ViewModels
{
    public class ViewModelBase : ReactiveObject
    {
    }
}
