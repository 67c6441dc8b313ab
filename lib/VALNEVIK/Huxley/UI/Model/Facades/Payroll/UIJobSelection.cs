using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>A job a line of a recorded pay can be allocated to, ticked with the amount allocated to it.</summary>
    public class UIJobSelection : UIObject<IJob>
    {
        private bool _checked;
        private decimal _amount;

        public UIJobSelection()
        {
        }

        public UIJobSelection(IJob job) : base(job)
        {
        }

        /// <summary>The job's id; a row the grid makes up for a new entry has no job.</summary>
        public int JobNumber => BusinessObject?.Id ?? 0;

        public string Identifier => BusinessObject?.Identifier;

        public string Name => BusinessObject?.Name;

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; OnPropertyChanged(nameof(Amount)); }
        }
    }
}
