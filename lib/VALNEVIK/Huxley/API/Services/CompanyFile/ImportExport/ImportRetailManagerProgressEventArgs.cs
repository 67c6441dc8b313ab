using System;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>How many records of a point-of-sale file have been imported.</summary>
    public class ImportRetailManagerProgressEventArgs : EventArgs
    {
        public int TotalProcessed { get; set; }
    }
}
