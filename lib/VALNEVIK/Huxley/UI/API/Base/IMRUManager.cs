using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The most recently opened company files, newest first.</summary>
    public interface IMRUManager
    {
        IList<CompanyFileInformation> GetList();
        void Add(CompanyFileInformation file);
        void Remove(CompanyFileInformation file);
    }
}
