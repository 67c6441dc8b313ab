using System;
using System.IO;
using System.ServiceModel;

namespace VALNEVIK.Huxley.API.ExceptionsHelper
{
    public static class LibraryAccessExceptionsHelper
    {
        /// <summary>Runs a call to a library server; a server that can't be reached is reported as a file not found.</summary>
        public static void HandleLibraryException(Action action)
        {
            try
            {
                action();
            }
            catch (IOException ex)
            {
                throw new FaultException(new FaultReason(ex.Message), new FaultCode(FaultCodes.CompanyFileNotFound));
            }
        }
    }
}
