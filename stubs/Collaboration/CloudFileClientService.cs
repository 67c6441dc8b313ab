// Stand-in for the online company file service, which can't be reached here. Nobody is signed in
// to it, it lists no company files and it knows no serial numbers.
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.Collaboration.Services
{
    public class CloudFileClientService : ICloudFileClientService
    {
        public ValnevikUser GetLoggedOnUser(Guid[] companyFileIds)
        {
            return null;
        }

        public bool IsClientVersionSupported(string clientVersion)
        {
            return true;
        }

        public string GetSerialNumberForCompanyFile(Guid companyFileId)
        {
            return null;
        }
    }
}
