/*
 * Backs the language list of the settings page. Activate selects the language whose code matches
 * the saved one, or the language manager's current one when nothing is saved. IsChanged compares
 * the selection with that code. SaveChanges stores the selected name and code through the
 * localization service. SaveChanges reads SelectedLanguage directly, so it needs a selection to
 * exist first.
 */
using System.Collections.Generic;
using System.Linq;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.State;
using Besst.Core.ViewModels.Interfaces.Settings;
using ReactiveUI.SourceGenerators;

namespace Besst.Core.ViewModels.Implementations.Settings.General;

/// <summary>
/// The language list of the settings page; a saved choice is used from the next start.
/// </summary>
public partial class LanguageSettingsViewModel : ViewModelBase, ISettingsViewModel
{
    private readonly ILanguageManager _languageManager;
    private readonly ILocalizationService _localizationService;

    public LanguageSettingsViewModel(ILanguageManager languageManager, ILocalizationService localizationService)
    {
        _languageManager = languageManager;
        _localizationService = localizationService;
    }

    public IEnumerable<LanguageModel> Languages => _languageManager.AllLanguages;

    [Reactive] public partial LanguageModel SelectedLanguage { get; set; }

    /// <summary>
    /// Null when no selection exists, so a null selection counts as changed. Saved "de" with "en"
    /// selected gives true.
    /// </summary>
    public bool IsChanged => SelectedLanguage?.Code != SavedCode;

    /// <summary>
    /// Reread from the localization service on every access, so a save takes effect in IsChanged at
    /// once.
    /// </summary>
    private string SavedCode => _localizationService.GetSavedLanguage()?.Code ?? _languageManager.CurrentLanguage.Code;

    /// <summary>
    /// Leaves the selection null if no listed language carries the saved code.
    /// </summary>
    public void Activate() => SelectedLanguage = Languages.FirstOrDefault(l => l.Code == SavedCode);

    public void SaveChanges() =>
        _localizationService.SaveLanguage(new LanguageStateModel { Name = SelectedLanguage.Name, Code = SelectedLanguage.Code });
}
