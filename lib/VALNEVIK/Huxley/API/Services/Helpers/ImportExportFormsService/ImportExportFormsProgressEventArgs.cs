/*
 * Progress message for form import and export: a text and a decimal percentage, both set only by
 * the constructor.
 */
using System;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService
{
    public class ImportExportFormsProgressEventArgs : EventArgs
    {
        public ImportExportFormsProgressEventArgs(string text, decimal percent)
        {
            Text = text;
            Percent = percent;
        }

        public string Text { get; }
        public decimal Percent { get; }
    }
}
