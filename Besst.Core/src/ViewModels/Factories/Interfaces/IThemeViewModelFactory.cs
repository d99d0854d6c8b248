/*
 * Creates the settings ThemeViewModel entries and returns them together as a read-only list.
 */
using Besst.Core.ViewModels.Implementations.Settings.General;
using System.Collections.Generic;

namespace Besst.Core.ViewModels.Factories.Interfaces
{
    /// <summary>
    /// 主题工厂接口
    /// </summary>
    public interface IThemeViewModelFactory
    {
        IReadOnlyList<ThemeViewModel> CreateAll();
    }
}
