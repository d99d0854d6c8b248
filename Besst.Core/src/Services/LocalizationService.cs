/*
 * Saves the chosen language as one record under the fixed key "LanguageKey" and reads it back.
 * Each call opens its own unit of work and disposes it before returning.
 */
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models.State;
using Besst.DataAccess.UnitOfWork;

namespace Besst.Core.Services;

public class LocalizationService : ILocalizationService
{
    private readonly IUnitOfWorkFactory _unitOfWorkFactory;

    public LocalizationService(IUnitOfWorkFactory unitOfWorkFactory)
    {
        _unitOfWorkFactory = unitOfWorkFactory;
    }

    /// <summary>
    /// Null until a language has been saved.
    /// </summary>
    public LanguageStateModel GetSavedLanguage()
    {
        using var uow = _unitOfWorkFactory.Create();
        var language = uow.GetRepository<Language>().GetById("LanguageKey");
        // Maps the stored entity's name and code onto a fresh state model.
        return language == null ? null : new LanguageStateModel { Name = language.Name, Code = language.Code };
    }

    public void SaveLanguage(LanguageStateModel language)
    {
        using var uow = _unitOfWorkFactory.Create();
        // Uses the same key that GetSavedLanguage reads; language must not be null, since its
        // fields are read directly.
        uow.GetRepository<Language>().Upsert("LanguageKey", new Language { Name = language.Name, Code = language.Code });
    }
}
