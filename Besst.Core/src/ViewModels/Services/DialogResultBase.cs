/*
 * Empty base class for dialog result types; it adds no members.
 */
using System.Reactive.Disposables;

namespace Besst.Core.ViewModels.Services
{
    public class DialogResultBase
    {
    }
}
