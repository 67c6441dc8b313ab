/*
 * Wraps an account for the setup assistant's accounts page. All properties read through to the
 * wrapped account, except the opening balance, whose setter also raises a changed flag.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant
{
    /// <summary>An account on the setup assistant's accounts page; remembers whether its opening balance was changed.</summary>
    public class UIAccountWizardSummary : UIObject<IAccountWizardSummary>
    {
        public UIAccountWizardSummary()
        {
        }

        public UIAccountWizardSummary(IAccountWizardSummary account) : base(account)
        {
        }

        public int Id => BusinessObject.Id;
        public AccountType AcctType => BusinessObject.AcctType;
        public string Identifier => BusinessObject.Identifier;
        public string Name => BusinessObject.Name;
        public bool IsHeaderAccount => BusinessObject.IsHeader;
        /// <summary>
        /// Starts false and is set true only by the balance setter. It stays true even if the old
        /// value is entered again, since no comparison is made.
        /// </summary>
        public bool isOpeningBalanceChanged { get; private set; }

        public decimal CurrentYearOpeningBalance
        {
            get { return BusinessObject.CurrentYearOpeningBalance; }
            set
            {
                BusinessObject.CurrentYearOpeningBalance = value;
                isOpeningBalanceChanged = true;
                OnPropertyChanged(nameof(CurrentYearOpeningBalance));
            }
        }
    }
}
