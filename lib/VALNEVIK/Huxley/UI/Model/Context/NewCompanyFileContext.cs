/*
 * Records a company file created by the new-file assistant in the recently used files list, using
 * the name and file answers the assistant collected.
 */
using System;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class NewCompanyFileContext : UIContext, INewCompanyFileContext
    {
        public NewCompanyFileContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        /// <summary>Puts the file the assistant made among the recent files, so the welcome screen offers it.</summary>
        public void SaveOnlineFilesInfo(INewCompanyFileSettings answers)
        {
            // The display name is the company name that was answered, the file name is the
            // answered database file, and LastOpened is the local time of this call.
            MRUManager.GetInstance().Add(new CompanyFileInformation { CompanyFileName = answers.DatabaseFileName, CompanyFileDisplayName = answers.CompanyName, LastOpened = DateTime.Now });
        }
    }
}
