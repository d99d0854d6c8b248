/*
 * Stores the selected theme as a plain integer.
 */
namespace Besst.Core.DataAccess.Models
{
    /// <summary>
    /// 主题切换设置
    /// </summary>
    public class ThemeSettings
    {
        public int SelectedTheme { get; set; }
    }
}
