using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A customised form template kept in the company file; Template holds its layout.</summary>
    public class CustomForm : ICustomFormSummary
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public FormCategories FormCategory { get; set; }
        public string Template { get; set; }
    }
}
