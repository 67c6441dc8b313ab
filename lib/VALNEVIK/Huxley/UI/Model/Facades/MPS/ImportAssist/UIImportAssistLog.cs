using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist
{
    /// <summary>One statement file in the import assist log.</summary>
    public class UIImportAssistLog
    {
        public string Filename { get; set; }
        public DateTime ProcessedDate { get; set; }
        public int NumberofPaymentsReceived { get; set; }
    }
}
