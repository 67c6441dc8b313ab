// Stands in for the online company file service (the server that lists a signed-in user's online
// company files, and answers whether a serial number is entitled to online files). No online
// service can be reached here: it lists no files and no serial number is entitled.
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.Stubs
{
    public class CloudFileClientService : ICloudFileClientService
    {
        public IEnumerable<CloudFileDisplayInfo> ListCompanyFiles()
        {
            return Enumerable.Empty<CloudFileDisplayInfo>();
        }

        public bool CanCreateOnlineFilesForSerialNumber(string serialNumber)
        {
            return false;
        }
    }
}
