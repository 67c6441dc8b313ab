/*
 * Wraps a form template definition as a UI object so screens can show its template name.
 */
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reporting
{
    public class UIFormTemplateDefinition : UIObject<FormTemplateDefinition>
    {
        public UIFormTemplateDefinition()
        {
        }

        public UIFormTemplateDefinition(FormTemplateDefinition definition) : base(definition)
        {
        }

        /// <summary>
        /// Read from the wrapped definition on each access, not copied when the object is built.
        /// </summary>
        public string FormTemplateName => BusinessObject.FormTemplateName;
    }
}
