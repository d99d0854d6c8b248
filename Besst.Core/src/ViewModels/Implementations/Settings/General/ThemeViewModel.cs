/*
 * Holds a Theme value with its display name; both are set once in the constructor and cannot
 * change.
 */
using Besst.Core.Services.Abstractions.Models.Enums;

using ReactiveUI.SourceGenerators;

namespace Besst.Core.ViewModels.Implementations.Settings.General;
public class ThemeViewModel : ViewModelBase
{
    public Theme Theme { get; }
    public string ThemeName { get; }

    public ThemeViewModel(Theme theme, string themeName)
    {
        Theme = theme;
        ThemeName = themeName;
    }
}
