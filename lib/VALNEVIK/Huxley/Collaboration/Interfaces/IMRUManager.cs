using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>The company files the user opened most recently.</summary>
    public interface IMRUManager
    {
        IEnumerable<CompanyFileInformation> GetList();
        void Add(CompanyFileInformation file);
        void Remove(CompanyFileInformation file);
    }
}
