/*
 * Backs the theme list of the settings page. The constructor builds the theme view models once and
 * subscribes to SelectedTheme. From then on every non-null selection, including the one Activate
 * makes, sets the application's theme variant immediately. IsChanged and Activate read the stored
 * theme settings on each call. SaveChanges stores the selected theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Styling;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.ViewModels.Factories.Interfaces;
using Besst.Core.ViewModels.Interfaces.Settings;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Besst.Core.ViewModels.Implementations.Settings.General;

/// <summary>
/// The theme list of the settings page: a choice is applied at once, and the saved one from the
/// next start.
/// </summary>
public partial class ThemeSettingsViewModel : ViewModelBase, ISettingsViewModel
{
    private readonly IThemeService _themeService;

    public ThemeSettingsViewModel(IThemeService themeService, IThemeViewModelFactory themeViewModelFactory)
    {
        _themeService = themeService;
        Themes = themeViewModelFactory.CreateAll();
        // WhereNotNull skips the initial null. Dark maps to ThemeVariant.Dark, and any other theme
        // maps to Light.
        this.WhenAnyValue(x => x.SelectedTheme).WhereNotNull().Subscribe(x =>
            Application.Current.RequestedThemeVariant = x.Theme == Theme.Dark ? ThemeVariant.Dark : ThemeVariant.Light);
    }

    public IReadOnlyList<ThemeViewModel> Themes { get; }

    [Reactive] public partial ThemeViewModel SelectedTheme { get; set; }

    /// <summary>
    /// True when the selection is null or differs from the stored theme.
    /// </summary>
    public bool IsChanged => SelectedTheme?.Theme != _themeService.GetThemeSettings().SelectedTheme;

    /// <summary>
    /// First throws if no theme view model matches the stored theme.
    /// </summary>
    public void Activate() => SelectedTheme = Themes.First(t => t.Theme == _themeService.GetThemeSettings().SelectedTheme);

    public void SaveChanges() => _themeService.SaveThemeSettings(new ThemeSettingsModel(SelectedTheme.Theme));
}
