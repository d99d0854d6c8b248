/*
 * Empty base that gives derived view models ReactiveUI validation support.
 */
using Avalonia.Controls;

using ReactiveUI;
using ReactiveUI.Validation.Helpers;

using Splat;

namespace Besst.Core.ViewModels.Implementations;

public class ValidatableViewModelBase : ReactiveValidationObject
{

}
