using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring transaction: the schedule it falls due by, the template it is made from and the number it is given.</summary>
    public interface ICreateFromTemplateAction : IAggregateRoot
    {
        int ScheduleId { get; set; }
        int TemplateId { get; set; }
        TemplateType TemplateType { get; set; }
        bool UseCustomNumber { get; set; }
        string CustomNumber { get; set; }
    }
}
