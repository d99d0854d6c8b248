/*
 * Stores the selected theme as an int in one record under "ThemeSettingsKey" and maps it back to
 * the Theme enum. Each call uses its own short-lived unit of work.
 */
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.DataAccess.UnitOfWork;

namespace Besst.Core.Services;

/// <summary>
/// Until a theme is saved, the app uses Light, as App.axaml asks.
/// </summary>
public class ThemeService : IThemeService
{
    private readonly IUnitOfWorkFactory _unitOfWorkFactory;

    public ThemeService(IUnitOfWorkFactory unitOfWorkFactory)
    {
        _unitOfWorkFactory = unitOfWorkFactory;
    }

    public ThemeSettingsModel GetThemeSettings()
    {
        using var uow = _unitOfWorkFactory.Create();
        var themeSettings = uow.GetRepository<ThemeSettings>().GetById("ThemeSettingsKey");
        // The stored int is cast straight back to Theme; it is the value that SaveThemeSettings
        // wrote with the (int) cast.
        return new ThemeSettingsModel(themeSettings == null ? Theme.Light : (Theme)themeSettings.SelectedTheme);
    }

    public void SaveThemeSettings(ThemeSettingsModel themeSettingsModel)
    {
        using var uow = _unitOfWorkFactory.Create();
        uow.GetRepository<ThemeSettings>().Upsert("ThemeSettingsKey", new ThemeSettings { SelectedTheme = (int)themeSettingsModel.SelectedTheme });
    }

    /// <summary>
    /// Nothing is cached: each call opens a unit of work and reads the record again.
    /// </summary>
    public Theme GetCurrentTheme() => GetThemeSettings().SelectedTheme;
}
