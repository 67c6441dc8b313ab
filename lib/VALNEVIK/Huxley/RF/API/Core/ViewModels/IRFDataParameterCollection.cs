using System.Collections.Generic;

namespace VALNEVIK.Huxley.RF.API.Core.ViewModels
{
    /// <summary>The named values a report is run with.</summary>
    public interface IRFDataParameterCollection : IDictionary<string, object>
    {
    }
}
