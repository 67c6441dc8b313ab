using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>A link under a dialog's paragraph; clicking it runs its action.</summary>
    public class LinkItem
    {
        public string LinkText { get; set; }
        public string LinkUrl { get; set; }
        public Action LinkAction { get; set; }
    }
}
