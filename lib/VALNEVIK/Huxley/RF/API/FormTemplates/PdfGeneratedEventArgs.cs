using System;

namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>Tells whether the forms framework wrote the asked PDF.</summary>
    public class PdfGeneratedEventArgs : EventArgs
    {
        public PdfGeneratedEventArgs(bool succeed)
        {
            Succeed = succeed;
        }

        public bool Succeed { get; }
    }
}
