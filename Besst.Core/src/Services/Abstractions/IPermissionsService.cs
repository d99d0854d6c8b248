/*
 * Declares a check of whether a directory path can be accessed.
 */
namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 权限处理
    /// </summary>
    public interface IPermissionsService
    {
        bool CheckIfHasAccess(string directory);
    }
}
