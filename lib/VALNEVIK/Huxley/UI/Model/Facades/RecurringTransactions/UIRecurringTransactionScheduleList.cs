/*
 * Shows one schedule row from an IScheduleList as read-only values for a list grid. Each getter
 * reads through BusinessObject on every call, so nothing is cached here. A row made with the
 * parameterless constructor has no row of its own to read from.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>A recurring schedule as a row of the recurring transaction lists.</summary>
    public class UIRecurringTransactionScheduleList : UIObject<IScheduleList>
    {
        public UIRecurringTransactionScheduleList()
        {
        }

        public UIRecurringTransactionScheduleList(IScheduleList row) : base(row)
        {
        }

        public int Id => BusinessObject.Id;

        public string Name => BusinessObject.Name;

        public ScheduleType Type => BusinessObject.Type;

        public TemplateType TemplateType => BusinessObject.TemplateType;

        public ScheduleFrequency Frequency => BusinessObject.Frequency;

        public DateTime NextDueDate => BusinessObject.NextDueDate;

        /// <summary>
        /// Nullable because the row may carry no last posting date, unlike NextDueDate, which is
        /// always set.
        /// </summary>
        public DateTime? LastPosted => BusinessObject.LastPosted;
    }
}
