/*
 * Reads and stores the application chosen to open files of a given extension, one selection per
 * extension.
 */
using Besst.Core.Services.Abstractions.Models;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 指定的应用程序打开方式服务
    /// </summary>
    public interface IOpenWithApplicationService
    {
        ApplicationModel GetSelectedApplication(string fileExtension);

        void SaveSelectedApplication(string fileExtension, ApplicationModel selectedApplication);
    }
}
