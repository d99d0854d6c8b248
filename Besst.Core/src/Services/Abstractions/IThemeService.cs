using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// Saved settings take effect at the next start. GetCurrentTheme reports the theme set in the
    /// current configuration file.
    /// </summary>
    public interface IThemeService
    {
        /// <summary>
        /// 获取应用程序下次启动时将使用主题
        /// </summary>
        /// <returns></returns>
        ThemeSettingsModel GetThemeSettings();

        /// <summary>
        /// 设置应用程序下次启动时将使用主题
        /// </summary>
        /// <param name="themeSettingsModel"></param>
        void SaveThemeSettings(ThemeSettingsModel themeSettingsModel);

        /// <summary>
        /// 获取当前配置文件设置的主题一行
        /// </summary>
        /// <returns></returns>
        Theme GetCurrentTheme();
    }
}
