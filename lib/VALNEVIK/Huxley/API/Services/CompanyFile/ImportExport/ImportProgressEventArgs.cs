/*
 * Carries a running count of processed items to progress callbacks, as a settable integer.
 */
using System;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    public class ImportProgressEventArgs : EventArgs
    {
        public int TotalProcessed { get; set; }
    }
}
