/*
 * Supplies the list of cloud company files for the find-online-files view, through the generic
 * controller base. GetDataObjectList fetches every file the collab service lists.
 * GetCompanyFileInformation turns one listed file into the local company-file record used to open
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Collaboration;

using VALNEVIK.Huxley.Collaboration.Interfaces;
using DataContracts = VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration
{
    public class FindOnlineFilesController : BaseControllerObjects<Huxley.API.Services.Core.IServiceBase, DataContracts.CloudFileDisplayInfo, UIFindOnlineFiles>
    {
        protected override IEnumerable<DataContracts.CloudFileDisplayInfo> GetDataObjectList()
        {
            return this.Context.CreateCollabService<ICloudFileClientService>().ListCompanyFiles().ToList();
        }

        /// <summary>
        /// The file name is built from the cloud ID, not from the display name, so two files with
        /// the same display name still get different names.
        /// </summary>
        public static VALNEVIK.Huxley.UI.API.Base.CompanyFileInformation GetCompanyFileInformation(DataContracts.CloudFileDisplayInfo businessObject)
        {
            return new CompanyFileInformation
            {
                CompanyFileName = VALNEVIK.Huxley.Utilities.Context.CompanyFileConstants.GetOnlineCompanyFileName(businessObject.Id),
                CompanyFileDisplayName = businessObject.DisplayName
            };
        }
    }
}
