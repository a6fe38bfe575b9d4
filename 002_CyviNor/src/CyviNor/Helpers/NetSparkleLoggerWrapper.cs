/*
 * Adapts a Microsoft.Extensions.Logging logger to NetSparkle's ILogger so the updater's messages
 * reach the application log.
 */
using Microsoft.Extensions.Logging;
using NetSparkleUpdater.Interfaces;

namespace CyviNor.Helpers
{
    internal class NetSparkleLoggerWrapper : NetSparkleUpdater.Interfaces.ILogger
    {
        private Microsoft.Extensions.Logging.ILogger _logger;

        public NetSparkleLoggerWrapper(Microsoft.Extensions.Logging.ILogger logger)
        {            
            _logger = logger;
        }

        public void PrintMessage(string message, params object[] arguments)
        {
            // Every message goes out at Information level, with the arguments passed on as
            // message-template values.
            _logger.LogInformation(message,arguments);
        }
    }
}
