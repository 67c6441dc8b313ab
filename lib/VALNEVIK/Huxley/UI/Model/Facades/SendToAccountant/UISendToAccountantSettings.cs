/*
 * Exposes send-to-accountant settings for binding. Each property except Card reads from the
 * wrapped settings and, when set, writes into them and raises a change notification. Card is held
 * only in this object, and choosing one stores its Id as LinkAccountantCardId on the settings. The
 * parameterless constructor starts from a fresh Data.SendToAccountantSettings, so there is a
 * settings object to write into.
 */
using VALNEVIK.Huxley.API.Services.SendToAccountant;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SendToAccountant
{
    public class UISendToAccountantSettings : UIObject<ISendToAccountantSettings>
    {
        /// <summary>
        /// Starts null even when the wrapped settings already hold a LinkAccountantCardId, since
        /// neither constructor looks the card up.
        /// </summary>
        private ICardLookup _card;

        public UISendToAccountantSettings() : this(new Data.SendToAccountantSettings())
        {
        }

        public UISendToAccountantSettings(ISendToAccountantSettings settings) : base(settings)
        {
        }

        public SendToAccountantAction Action
        {
            get { return BusinessObject.Action; }
            set
            {
                BusinessObject.Action = value;
                OnPropertyChanged(nameof(Action));
            }
        }

        public SendToAccountantOption InformationRequired
        {
            get { return BusinessObject.InformationRequired; }
            set
            {
                BusinessObject.InformationRequired = value;
                OnPropertyChanged(nameof(InformationRequired));
            }
        }

        /// <summary>
        /// File names are stored as given, with no path or extension checks here.
        /// </summary>
        public string MyeFileName
        {
            get { return BusinessObject.MyeFileName; }
            set
            {
                BusinessObject.MyeFileName = value;
                OnPropertyChanged(nameof(MyeFileName));
            }
        }

        public string ZipFileName
        {
            get { return BusinessObject.ZipFileName; }
            set
            {
                BusinessObject.ZipFileName = value;
                OnPropertyChanged(nameof(ZipFileName));
            }
        }

        public int SelectedFY
        {
            get { return BusinessObject.SelectedFY; }
            set
            {
                BusinessObject.SelectedFY = value;
                OnPropertyChanged(nameof(SelectedFY));
            }
        }

        public int StartReportingMonth
        {
            get { return BusinessObject.StartReportingMonth; }
            set
            {
                BusinessObject.StartReportingMonth = value;
                OnPropertyChanged(nameof(StartReportingMonth));
            }
        }

        /// <summary>
        /// Nothing here ties the start and end months to each other or to a range.
        /// </summary>
        public int EndReportingMonth
        {
            get { return BusinessObject.EndReportingMonth; }
            set
            {
                BusinessObject.EndReportingMonth = value;
                OnPropertyChanged(nameof(EndReportingMonth));
            }
        }

        public bool Is13Period
        {
            get { return BusinessObject.Is13Period; }
            set
            {
                BusinessObject.Is13Period = value;
                OnPropertyChanged(nameof(Is13Period));
            }
        }

        /// <summary>
        /// Setting this directly leaves Card as it was, so the two can point at different cards.
        /// </summary>
        public int? LinkAccountantCardId
        {
            get { return BusinessObject.LinkAccountantCardId; }
            set
            {
                BusinessObject.LinkAccountantCardId = value;
                OnPropertyChanged(nameof(LinkAccountantCardId));
            }
        }

        public bool IsBasGenerated
        {
            get { return BusinessObject.IsBasGenerated; }
            set
            {
                BusinessObject.IsBasGenerated = value;
                OnPropertyChanged(nameof(IsBasGenerated));
            }
        }

        /// <summary>
        /// The address and subject are passed through unchecked, null or empty included.
        /// </summary>
        public string EmailAddress
        {
            get { return BusinessObject.EmailAddress; }
            set
            {
                BusinessObject.EmailAddress = value;
                OnPropertyChanged(nameof(EmailAddress));
            }
        }

        public string Subject
        {
            get { return BusinessObject.Subject; }
            set
            {
                BusinessObject.Subject = value;
                OnPropertyChanged(nameof(Subject));
            }
        }

        /// <summary>The accountant's card; choosing one links it.</summary>
        public ICardLookup Card
        {
            get { return _card; }
            set
            {
                _card = value;
                // A null card clears the link. Because LinkAccountantCardId notifies first,
                // watchers see the Id change before the Card change.
                LinkAccountantCardId = value?.Id;
                OnPropertyChanged(nameof(Card));
            }
        }
    }
}
