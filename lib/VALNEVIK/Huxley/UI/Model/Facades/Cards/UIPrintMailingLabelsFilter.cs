using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The choices of which cards mailing labels are printed for, how many of each and on which form.</summary>
    public class UIPrintMailingLabelsFilter : UICreatePersonalisedLettersFilter
    {
        private int _printNumber;
        private UIFormTemplateDefinition _formTemplateDefinition;

        public UIPrintMailingLabelsFilter()
        {
        }

        /// <summary>How many labels are printed for each card.</summary>
        public int PrintNumber
        {
            get { return _printNumber; }
            set { _printNumber = value; OnPropertyChanged(nameof(PrintNumber)); }
        }

        public UIFormTemplateDefinition FormTemplateDefinition
        {
            get { return _formTemplateDefinition; }
            set { _formTemplateDefinition = value; OnPropertyChanged(nameof(FormTemplateDefinition)); }
        }

        /// <summary>Takes every choice of the given filter, as made on the advanced search.</summary>
        public void UpdateFilter(UIPrintMailingLabelsFilter filter)
        {
            BusinessObject.CardType = filter.BusinessObject.CardType;
            BusinessObject.IsSelectedCard = filter.BusinessObject.IsSelectedCard;
            BusinessObject.CardId = filter.BusinessObject.CardId;
            BusinessObject.Postcode = filter.BusinessObject.Postcode;
            BusinessObject.LastContactBefore = filter.BusinessObject.LastContactBefore;
            BusinessObject.RecontactOnOrBefore = filter.BusinessObject.RecontactOnOrBefore;
            BusinessObject.Identifiers = filter.BusinessObject.Identifiers;
            BusinessObject.CustomList1ValueId = filter.BusinessObject.CustomList1ValueId;
            BusinessObject.CustomList2ValueId = filter.BusinessObject.CustomList2ValueId;
            BusinessObject.CustomList3ValueId = filter.BusinessObject.CustomList3ValueId;
            _printNumber = filter.PrintNumber;
            _formTemplateDefinition = filter.FormTemplateDefinition;
            OnPropertyChanged(string.Empty);
        }
    }
}
