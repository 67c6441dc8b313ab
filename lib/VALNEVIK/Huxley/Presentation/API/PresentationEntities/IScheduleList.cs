namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the list of recurring transaction templates.</summary>
    public interface IScheduleList
    {
        TemplateType TemplateType { get; }
        int ActionId { get; }
    }
}
