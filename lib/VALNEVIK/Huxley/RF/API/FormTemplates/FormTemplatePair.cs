namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>A kind of form asked for: its category and subcategory.</summary>
    public class FormTemplatePair
    {
        public FormCategories Category { get; set; }
        public FormSubCategories SubCategory { get; set; }
    }
}
