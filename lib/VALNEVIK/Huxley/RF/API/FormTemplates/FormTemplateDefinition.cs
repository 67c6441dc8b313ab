namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>A printed form template, known by its name.</summary>
    public class FormTemplateDefinition
    {
        public string FormTemplateName { get; set; }
        public FormTemplateInfo TemplateInfo { get; set; } = new FormTemplateInfo();
    }
}
