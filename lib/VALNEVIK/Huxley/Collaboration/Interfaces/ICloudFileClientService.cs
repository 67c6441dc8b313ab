using System.Collections.Generic;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>The online service that lists the user's online company files.</summary>
    public interface ICloudFileClientService
    {
        IEnumerable<CloudFileDisplayInfo> ListCompanyFiles();
        bool CanCreateOnlineFilesForSerialNumber(string serialNumber);
    }
}
