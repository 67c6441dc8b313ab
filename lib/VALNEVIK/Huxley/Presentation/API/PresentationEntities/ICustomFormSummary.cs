using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customised form template as listed: its name, description and kind of form.</summary>
    public interface ICustomFormSummary
    {
        int Id { get; }
        string Name { get; }
        string Description { get; }
        FormCategories FormCategory { get; }
    }
}
