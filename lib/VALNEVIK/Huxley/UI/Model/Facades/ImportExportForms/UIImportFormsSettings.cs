/*
 * Lets the UI edit a forms import through two values, the source folder and the duplicate check
 * mode. Each setter writes to the wrapped settings object and raises a change notice under the
 * property's name.
 */
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms
{
    public class UIImportFormsSettings : UIObject<ImportFormsSettings>
    {
        public UIImportFormsSettings()
        {
        }

        public UIImportFormsSettings(ImportFormsSettings settings) : base(settings)
        {
        }

        public string FolderPath
        {
            get { return BusinessObject.FolderPath; }
            set
            {
                BusinessObject.FolderPath = value;
                OnPropertyChanged(nameof(FolderPath));
            }
        }

        /// <summary>
        /// This is the same enum that the general import settings use for their duplicate check.
        /// </summary>
        public DuplicateCheckMode ImportDuplicateCheckMode
        {
            get { return BusinessObject.ImportDuplicateCheckMode; }
            set
            {
                BusinessObject.ImportDuplicateCheckMode = value;
                OnPropertyChanged(nameof(ImportDuplicateCheckMode));
            }
        }
    }
}
