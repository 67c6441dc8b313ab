using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>A paragraph of a dialog's text, with the links under it.</summary>
    public class BodyItem
    {
        public string Paragraph { get; set; }
        public List<LinkItem> Links { get; set; }
    }
}
