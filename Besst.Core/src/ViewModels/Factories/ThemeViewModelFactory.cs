/*
 * Builds a fresh view model for each Theme value, in the order Enum.GetValues returns, labelled
 * with the value's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.ViewModels.Factories.Interfaces;
using Besst.Core.ViewModels.Implementations.Settings.General;

namespace Besst.Core.ViewModels.Factories
{
    public class ThemeViewModelFactory : IThemeViewModelFactory
    {
        public IReadOnlyList<ThemeViewModel> CreateAll() =>
            Enum.GetValues<Theme>().Select(theme => new ThemeViewModel(theme, theme.ToString())).ToList();
    }
}
