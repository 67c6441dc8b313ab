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
    }
}
