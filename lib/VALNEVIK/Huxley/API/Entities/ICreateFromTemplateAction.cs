using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What a schedule does when due: records (or reminds the user to record) its template.</summary>
    public interface ICreateFromTemplateAction : IAggregateRoot
    {
        int ScheduleId { get; set; }
        int TemplateId { get; set; }
        TemplateType TemplateType { get; set; }
    }
}
