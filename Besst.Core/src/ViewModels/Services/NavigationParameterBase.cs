/*
 * Empty base class for navigation parameter types; it defines no members.
 */
using System.Reactive.Disposables;

namespace Besst.Core.ViewModels.Services
{
    public class NavigationParameterBase
    {
    }
}
