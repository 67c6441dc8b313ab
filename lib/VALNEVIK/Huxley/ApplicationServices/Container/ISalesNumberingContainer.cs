using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>Whether each kind of sale is numbered on its own, and the next numbers, saved together.</summary>
    public interface ISalesNumberingContainer : IObjectContainer
    {
        bool UseSeparateNumbering { get; set; }
        IList<ISalesSequence> Sequences { get; set; }
    }
}
