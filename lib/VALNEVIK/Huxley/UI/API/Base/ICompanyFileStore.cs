using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Values a company file session keeps between screens.</summary>
    public interface ICompanyFileStore
    {
    }
}
