/*
 * One row of a schedule list: name, schedule type, action id, template type, frequency, next due
 * date and a nullable LastPosted.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ScheduleList : IScheduleList
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ScheduleType Type { get; set; }
        public int ActionId { get; set; }
        public TemplateType TemplateType { get; set; }
        public ScheduleFrequency Frequency { get; set; }
        public DateTime NextDueDate { get; set; }
        public DateTime? LastPosted { get; set; }
    }
}
