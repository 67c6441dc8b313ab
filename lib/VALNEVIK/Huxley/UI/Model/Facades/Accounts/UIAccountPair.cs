/*
 * Holds the two accounts of a merge, keeping the UIAccount wrappers here and their accounts on the
 * wrapped pair.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIAccountPair : UIObject<IAccountPair>
    {
        /// <summary>
        /// These fields are the getters' only source; the constructor does not fill them from the
        /// pair, so both read null until assigned.
        /// </summary>
        private UIAccount _primaryAccount;
        private UIAccount _secondaryAccount;

        public UIAccountPair()
        {
        }

        public UIAccountPair(IAccountPair pair) : base(pair)
        {
        }

        /// <summary>The account that is kept.</summary>
        public UIAccount PrimaryAccount
        {
            get { return _primaryAccount; }
            set
            {
                _primaryAccount = value;
                // Null clears the pair's account as well, keeping wrapper and pair in step.
                BusinessObject.PrimaryAccount = value?.BusinessObject;
                OnPropertyChanged(nameof(PrimaryAccount));
            }
        }

        /// <summary>The account that is merged into the primary one and removed.</summary>
        public UIAccount SecondaryAccount
        {
            get { return _secondaryAccount; }
            set
            {
                _secondaryAccount = value;
                BusinessObject.SecondaryAccount = value?.BusinessObject;
                OnPropertyChanged(nameof(SecondaryAccount));
            }
        }
    }
}
