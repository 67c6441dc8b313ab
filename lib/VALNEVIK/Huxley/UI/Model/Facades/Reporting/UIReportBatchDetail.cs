/*
 * Exposes a report batch entity's name for editing. Setting it writes through to the entity and
 * raises a change notification.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reporting
{
    public class UIReportBatchDetail : UIEntity<IReportBatch>
    {
        public UIReportBatchDetail()
        {
        }

        public UIReportBatchDetail(IReportBatch batch) : base(batch)
        {
        }

        public string BatchName
        {
            get { return BusinessObject.BatchName; }
            set
            {
                BusinessObject.BatchName = value;
                OnPropertyChanged(nameof(BatchName));
            }
        }
    }
}
