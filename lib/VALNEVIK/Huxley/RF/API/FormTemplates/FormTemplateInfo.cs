namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>Where a form template belongs and the name it is shown under.</summary>
    public class FormTemplateInfo
    {
        public string FormTemplateDisplayName { get; set; }
        public FormCategories Category { get; set; }
        public FormSubCategories SubCategory { get; set; }
    }
}
