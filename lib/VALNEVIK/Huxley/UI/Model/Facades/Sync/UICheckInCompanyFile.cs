/*
 * Exposes the progress of checking in a company file. Each value is written straight to the
 * wrapped CheckInCompanyFile and then announced by a change notice, so a bound view can update.
 * The parameterless constructor supplies a new CheckInCompanyFile, so the setters always have an
 * object to write to.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Sync
{
    public class UICheckInCompanyFile : UIObject<CheckInCompanyFile>
    {
        public UICheckInCompanyFile() : base(new CheckInCompanyFile())
        {
        }

        public UICheckInCompanyFile(CheckInCompanyFile progress) : base(progress)
        {
        }

        public int TotalProgress
        {
            get { return BusinessObject.TotalProgress; }
            set { BusinessObject.TotalProgress = value; OnPropertyChanged(nameof(TotalProgress)); }
        }

        public int CurrentProgress
        {
            get { return BusinessObject.CurrentProgress; }
            set { BusinessObject.CurrentProgress = value; OnPropertyChanged(nameof(CurrentProgress)); }
        }

        public string ProgressDescription
        {
            get { return BusinessObject.ProgressDescription; }
            set { BusinessObject.ProgressDescription = value; OnPropertyChanged(nameof(ProgressDescription)); }
        }
    }
}
