/*
 * Binds a job for editing. JobNumber and JobName read and write the same fields as Identifier and
 * Name. IsJobInactive is the inverse of the stored visible flag. The customer and parent job
 * wrappers are kept in fields beside the ids stored on the job. The setters update both the field
 * and the id, but the Inject methods fill only the field, so the shown links stay empty until they
 * are injected.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJob : UIEntity<IJob>
    {
        private UICard _customerCard;
        private UIJob _parentJob;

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

        public string JobNumber
        {
            // Same field as Identifier, but the change notice names only JobNumber, so a view
            // bound to Identifier is not told of the change.
            get { return BusinessObject.Identifier; }
            set { BusinessObject.Identifier = value; OnPropertyChanged(nameof(JobNumber)); }
        }

        public string JobName
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(JobName)); }
        }

        public bool IsJobInactive
        {
            // Example: a job with IsVisible false reads as inactive, and setting this to true
            // stores IsVisible false.
            get { return !BusinessObject.IsVisible; }
            set { BusinessObject.IsVisible = !value; OnPropertyChanged(nameof(IsJobInactive)); }
        }

        public bool IsJobHeader
        {
            get { return BusinessObject.IsHeader; }
            set { BusinessObject.IsHeader = value; OnPropertyChanged(nameof(IsJobHeader)); }
        }

        public UICard CustomerCard
        {
            get { return _customerCard; }
            set
            {
                _customerCard = value;
                // Null clears the stored customer id. Otherwise only the card's Id is stored,
                // while the wrapper itself is kept in the field.
                BusinessObject.CustomerCardId = value?.BusinessObject.Id;
                OnPropertyChanged(nameof(CustomerCard));
            }
        }

        public UIJob ParentJob
        {
            get { return _parentJob; }
            set
            {
                _parentJob = value;
                BusinessObject.ParentJobId = value?.BusinessObject.Id;
                OnPropertyChanged(nameof(ParentJob));
            }
        }

        /// <summary>Shows the job's stored customer without marking the job changed.</summary>
        public void InjectCustomerICard(ICard card)
        {
            _customerCard = new UICard(card);
        }

        /// <summary>Shows the job's stored header job without marking the job changed.</summary>
        public void InjectParentIJob(IJob job)
        {
            _parentJob = new UIJob(job);
        }
    }
}
