using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.UI.Model.Facades.ImportExportForms
{
    /// <summary>A kind of form offered for export, ticked when its forms are to go.</summary>
    public class UIFormCategory
    {
        public FormCategories Category { get; set; }
        public string Description { get; set; }
        public bool Checked { get; set; }
    }
}
