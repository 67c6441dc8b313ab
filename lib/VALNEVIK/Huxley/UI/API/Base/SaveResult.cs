using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The outcome of a save that the caller must act on.</summary>
    public class SaveResult
    {
        public bool SaveSuccess { get; set; } = true;
        public object SavedObject { get; set; }
        /// <summary>Whether anything was changed by the save.</summary>
        public bool HasBeenEdited { get; set; }
    }
}
