/*
 * Describes a form template by type and name. Its info object is created up front, so a new
 * instance never starts with it null.
 */
namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>A printed form template, known by its name.</summary>
    public class FormTemplateDefinition
    {
        public FormTemplateDefinition()
        {
        }

        public FormTemplateDefinition(FormTemplateType templateType)
        {
            TemplateType = templateType;
        }

        public FormTemplateType TemplateType { get; set; }
        public string FormTemplateName { get; set; }
        /// <summary>
        /// Read-only alias of FormTemplateName.
        /// </summary>
        public string Name => FormTemplateName;
        public FormTemplateInfo TemplateInfo { get; set; } = new FormTemplateInfo();
    }
}
