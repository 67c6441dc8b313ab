using System;

namespace VALNEVIK.Huxley.RF.API.Core.ViewModels
{
    /// <summary>Which record a form is printed for, and how many copies.</summary>
    public class FormPrintingParams
    {
        public FormPrintingParams()
        {
        }

        public FormPrintingParams(int recordId)
        {
            RecordId = recordId;
        }

        public int RecordId { get; set; }
        public Guid Uid { get; set; }
        public int NoOfCopies { get; set; } = 1;
    }
}
