/*
 * Adapts the updater library's logger interface onto a Microsoft.Extensions.Logging logger, so
 * updater messages are written at Information level.
 */
using Microsoft.Extensions.Logging;
using NetSparkleUpdater.Interfaces;
using System.Runtime.CompilerServices;


namespace Besst.Core.Converters
{
    public class BesstUpdaterLogger : NetSparkleUpdater.Interfaces.ILogger
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public BesstUpdaterLogger(Microsoft.Extensions.Logging.ILogger logger)
        {
            _logger = logger;
        }

        public void PrintMessage(string message, params object[] arguments)
        {
            // With a null logger the message is dropped; otherwise message serves as the format
            // template for arguments.
            _logger?.LogInformation(message, arguments);
        }
    }
}
