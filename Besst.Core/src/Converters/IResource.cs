/*
 * Declares a lookup that returns a text string for a key.
 */
namespace Besst.Core.Converters
{
    /// <summary>
    /// 多语言管理
    /// </summary>
    public interface IResource
    {
        string GetString(string key);
    }
}
