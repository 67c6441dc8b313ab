/*
 * Writes product messaging exceptions to the application log at error level, under one fixed text.
 */
using System;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class ProductMessageLogger : IProductMessageLogger
    {
        public void Log(Exception exception)
        {
            LogManager.GetCurrentClassLogger().LogException(LogLevel.Error, "Get announcement exception", exception);
        }
    }
}
