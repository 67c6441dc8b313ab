/*
 * Presents one job's reimbursable total as a tickable row. Only Checked raises a change
 * notification; ReadOnly is a plain flag, and the other values read through to the summary.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    public class UIJobReimburseSummary : UIObject<IJobReimburseSummary>, IUICheckable
    {
        private bool _checked;

        public UIJobReimburseSummary()
        {
        }

        public UIJobReimburseSummary(IJobReimburseSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;
        public string JobNumber => BusinessObject.JobNumber;
        public string JobName => BusinessObject.JobName;
        public decimal ReimbursableAmount => BusinessObject.ReimbursableAmount;
    }
}
