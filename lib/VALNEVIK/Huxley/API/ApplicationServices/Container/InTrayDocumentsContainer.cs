using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The documents of the in tray, and whether some could not be read or the newest not brought in.</summary>
    public class InTrayDocumentsContainer
    {
        public IList<IDocument> Documents { get; set; } = new List<IDocument>();
        public bool ErrorGettingDocumentMetadata { get; set; }
        public bool? ErrorPreparingLatestDocuments { get; set; }
    }
}
