// Stand-in for the server tax tables are downloaded from, which can't be reached here: every
// download fails, so tax tables come only from a file the user loads.
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.BusinessLayer.Payroll;

namespace VALNEVIK.Huxley.Services.Entities
{
    public static class TaxTableDownloadServer
    {
        public static TaxTableFile Download(DateTime date)
        {
            throw new HuxleyServiceException(ExceptionCodes.TaxTableRetrievalFailed, "The tax table server cannot be reached.");
        }
    }
}
