using Besst.Core.Services.Abstractions.Models;
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 多语言options
    /// </summary>
    public interface ILanguageManager
    {
        /// <summary>
        /// 当前语言
        /// </summary>
        LanguageModel CurrentLanguage { get; }

        /// <summary>
        /// 默认语言
        /// </summary>
        LanguageModel DefaultLanguage { get; }

        /// <summary>
        /// 所有语言
        /// </summary>
        IEnumerable<LanguageModel> AllLanguages { get; }

        /// <summary>
        /// 保存语言
        /// </summary>
        /// <param name="languageCode"></param>
        void SetLanguage(string languageCode);

        /// <summary>
        /// 保存语言
        /// </summary>
        /// <param name="languageModel"></param>
        void SetLanguage(LanguageModel languageModel);
    }
}
