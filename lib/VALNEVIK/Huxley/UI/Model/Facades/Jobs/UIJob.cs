using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJob : UIEntity<IJob>
    {
        public UIJob()
        {
        }

        public UIJob(IJob job) : base(job)
        {
        }

        public string Identifier
        {
            get { return BusinessObject.Identifier; }
            set { BusinessObject.Identifier = value; OnPropertyChanged(nameof(Identifier)); }
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}
