/*
 * Groups the language and theme settings view models into one settings object. Activate and
 * SaveChanges are forwarded to each child in array order, and IsChanged reports whether any child
 * has changes.
 */
using System.Linq;

using Besst.Core.ViewModels.Interfaces.Settings;
using Besst.Extensions;

using Splat;

namespace Besst.Core.ViewModels.Implementations.Settings;

public class SettingsViewModel : ViewModelBase, ISettingsViewModel
{
    private readonly ISettingsViewModel[] _settingsViewModels;

    public ISettingsViewModel LanguageSettings { get; }
    public ISettingsViewModel Theme { get; }

    /// <summary>
    /// Re-evaluated on each read and stops at the first child that reports a change.
    /// </summary>
    public bool IsChanged => _settingsViewModels.Any(vm => vm.IsChanged);

    public SettingsViewModel(
        ISettingsViewModel languageSettingsViewModel,
        ISettingsViewModel themeViewModel)
    {
        LanguageSettings = languageSettingsViewModel;
        Theme = themeViewModel;

        _settingsViewModels = new ISettingsViewModel[]
        {
            languageSettingsViewModel,
            themeViewModel
        };

        // Activation happens in the constructor, so the children are already active once
        // construction finishes.
        Activate();
    }

    public void Activate()
    {
        _settingsViewModels.ForEach(vm => vm.Activate());
    }

    public void SaveChanges()
    {
        _settingsViewModels.ForEach(vm => vm.SaveChanges());
    }
}
