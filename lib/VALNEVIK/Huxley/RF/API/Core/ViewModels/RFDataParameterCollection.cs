using System.Collections.Generic;

namespace VALNEVIK.Huxley.RF.API.Core.ViewModels
{
    /// <summary>The parameters a report is run with, by name.</summary>
    public class RFDataParameterCollection : Dictionary<string, object>, IRFDataParameterCollection
    {
    }
}
