using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models;
using Besst.Desktop.Configuration;

namespace Besst.Core.Services;

/// <summary>
/// The languages the settings file offers, the first being the default; the current one is this
/// run's UI culture.
/// </summary>
public class LanguageManager : ILanguageManager
{
    public LanguageManager(LanguagesConfiguration languagesConfiguration)
    {
        AllLanguages = languagesConfiguration.AvailableLocales.Select(code =>
        {
            var culture = CultureInfo.GetCultureInfo(code);
            return new LanguageModel(culture.EnglishName, culture.NativeName, code);
        }).ToList();
    }

    public LanguageModel CurrentLanguage =>
        AllLanguages.FirstOrDefault(l => l.Code == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? DefaultLanguage;

    public LanguageModel DefaultLanguage => AllLanguages.First();

    public IEnumerable<LanguageModel> AllLanguages { get; }

    /// <summary>
    /// Only the UI culture changes, so numbers keep the format the rest of the code parses.
    /// </summary>
    public void SetLanguage(string languageCode) =>
        CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo(languageCode);

    public void SetLanguage(LanguageModel languageModel) => SetLanguage(languageModel.Code);
}
