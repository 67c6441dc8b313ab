using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>Records the journal entries an accountant sends back: each record is the lines of one entry, each line its fields.</summary>
    public interface IReceiveFromAccountantService : IServiceBase
    {
        IUICache Cache { get; set; }
        IEnumerable<IImportResult> ImportData(IList<IList<string[]>> records, bool suppressChanges);
    }
}
