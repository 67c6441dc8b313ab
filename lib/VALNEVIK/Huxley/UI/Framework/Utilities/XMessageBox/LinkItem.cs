using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>A link under a paragraph: runs its action, or else opens its address.</summary>
    public class LinkItem
    {
        public string LinkText { get; set; }
        public string LinkUrl { get; set; }
        public Action LinkAction { get; set; }
    }
}
