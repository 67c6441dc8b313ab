// Stand-in for the online company file service, which can't be reached here. Nobody is signed in
// to it, it lists no company files, it knows no serial numbers and entitles none to online files.
using System;
using System.Collections.Generic;
using System.Linq;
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

        public IEnumerable<CloudFileDisplayInfo> ListCompanyFiles()
        {
            return Enumerable.Empty<CloudFileDisplayInfo>();
        }

        public bool CanCreateOnlineFilesForSerialNumber(string serialNumber)
        {
            return false;
        }

        /// <summary>It keeps no company files, so there is none to rename.</summary>
        public void UpdateCompanyFileCompanyName(Guid companyFileId, string companyName)
        {
            throw new InvalidOperationException("The online service has no company file " + companyFileId + ".");
        }
    }
}
