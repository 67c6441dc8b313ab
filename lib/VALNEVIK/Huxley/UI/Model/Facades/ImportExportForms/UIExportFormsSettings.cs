/*
 * Lets the UI edit a forms export: the form categories, all forms and the selected forms are
 * read-only views of the settings lists. The destination folder is the only value set here, and
 * setting it raises a change notice.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomForms;

namespace VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms
{
    public class UIExportFormsSettings : UIObject<ExportFormsSettings>
    {
        public UIExportFormsSettings()
        {
        }

        public UIExportFormsSettings(ExportFormsSettings settings) : base(settings)
        {
        }

        public IList<UIFormCategory> FormCategories => BusinessObject.FormCategories;

        public IList<UICustomFormSummary> AllForms => BusinessObject.AllForms;

        public IList<UICustomFormSummary> SelectedForms => BusinessObject.SelectedForms;

        /// <summary>
        /// The folder is stored on the settings object as given; this setter does no checks.
        /// </summary>
        public string FolderPath
        {
            get { return BusinessObject.FolderPath; }
            set
            {
                BusinessObject.FolderPath = value;
                OnPropertyChanged(nameof(FolderPath));
            }
        }
    }
}
