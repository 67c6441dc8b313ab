// Stands in for the online company file service (the server that lists a signed-in user's online
// company files). No online service can be reached here, so it lists none.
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
    }
}
