/*
 * Implements IDriverFactory. Its constructor takes an ILogger, and Create delegates to
 * BSTDevice.GetSingleton instead of building a device itself.
 */
using ElneLia;
using Besst.Core.Services.Abstractions;
using Microsoft.Extensions.Logging;

namespace Besst.Core.Drivers
{
    ///<summary>
    ///默认驱动
    ///</summary>
    public class DriverFactory : IDriverFactory
    {
        private readonly ILogger _logger;

        public DriverFactory(ILogger logger)
        {
            _logger = logger;
        }

        public BSTDevice Create()
        {
            return BSTDevice.GetSingleton();
        }
    }
}
