/*
 * Holds small settings models for the app: ApplicationModel is a mutable record of a program to
 * launch (display name, arguments, executable path), while LanguageModel and ThemeSettingsModel
 * take all their values in the constructor and expose them read-only.
 */
using Besst.Core.Services.Abstractions.Models.Enums;

namespace Besst.Core.Services.Abstractions.Models
{
    /// <summary>
    /// 应用程序
    /// </summary>
    public class ApplicationModel
    {
        /// <summary>
        /// 应用程序名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 运行参数
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// 程序执行路径
        /// </summary>
        public string ExecutePath { get; set; }
    }

    /// <summary>
    /// 语言
    /// </summary>
    public class LanguageModel
    {
        /// <summary>
        /// All three values are fixed here, because the properties have only getters; null is
        /// accepted and stored as given.
        /// </summary>
        public LanguageModel(string name, string nativeName, string code)
        {
            Name = name;
            NativeName = nativeName;
            Code = code;
        }

        public string Name { get; }
        public string NativeName { get; }
        public string Code { get; }
    }

    public class ThemeSettingsModel
    {
        public ThemeSettingsModel(Theme selectedTheme)
        {
            SelectedTheme = selectedTheme;
        }

        public Theme SelectedTheme { get; }
    }
}
