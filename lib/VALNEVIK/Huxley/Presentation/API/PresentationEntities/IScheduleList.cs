/*
 * TemplateType here resolves to the enum in this same namespace, which takes precedence over any
 * type of that name imported by the using directive. NextDueDate is required, while LastPosted is
 * nullable.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the list of recurring transaction templates.</summary>
    public interface IScheduleList
    {
        int Id { get; }
        string Name { get; }
        ScheduleType Type { get; }
        int ActionId { get; }
        TemplateType TemplateType { get; }
        ScheduleFrequency Frequency { get; }
        DateTime NextDueDate { get; }
        DateTime? LastPosted { get; }
    }
}
