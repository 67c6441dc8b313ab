using System;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>How many records an export has written.</summary>
    public class ExportProgressEventArgs : EventArgs
    {
        public int TotalProcessed { get; set; }
    }
}
