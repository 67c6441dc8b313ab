using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>Where an uploaded company file goes, and the id of the online file it becomes.</summary>
    public class CompanyFileUploadInfo
    {
        public string ContainerUri { get; set; }
        public string SharedAccessKey { get; set; }
        public Guid RowKey { get; set; }
    }
}
