using Besst.Core.Services.Abstractions.Models.State;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 本地化
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// 获取之前保存的语言
        /// </summary>
        /// <returns></returns>
        LanguageStateModel GetSavedLanguage();

        /// <summary>
        /// 保存语言
        /// </summary>
        /// <param name="language"></param>
        void SaveLanguage(LanguageStateModel language);
    }
}
