using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>The bank feeds' account: the screens of a bank feed choose from the accounts a feed takes, and the bank feeds screen lists the lines of the account chosen on it.</summary>
    public partial class GenericView
    {
        /// <summary>The screens whose accounts are those a bank feed takes (AccountListType.BankAccount: bank and credit card accounts, no headers): the feed import's, the bank feeds screen's and the bank register's (its accounts, as GetDefaultAccount takes them).</summary>
        private static readonly Type[] BankAccountScreens = { typeof(UI.Controllers.Banking.BankFeeds.Education.ImportBankFeedEducationTransactionController), typeof(BankFeedsMatchTransactionController), typeof(UI.Controllers.Banking.BankRegisterController) };

        /// <summary>The account whose lines are listed, chosen on the screen into its filter's SelectedBankFeedAccount (which src keeps as the account last chosen); a choice lists that account's lines.</summary>
        private void AddFeedAccountChoice(BankFeedsMatchTransactionController feeds)
        {
            var filter = feeds.BankFeedsMatchTransactionFilter;
            var choice = (ComboBox)CreateChoice(filter, filter.GetType().GetProperty(nameof(filter.SelectedBankFeedAccount)), LookupFor(typeof(UIAccountLookup)));
            filter.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(filter.SelectedBankFeedAccount)) Perform(Relist); };
            if (_grid != null)
            {
                // The screen shows the account it opened on once its list is loaded.
                _grid.DataBindingComplete += (sender, e) => (choice.Tag as Action)?.Invoke();
            }
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panel.Controls.Add(new Label { Text = "Bank Feed Account", AutoSize = true, Anchor = AnchorStyles.Left });
            panel.Controls.Add(choice);
            Controls.Add(panel);
        }
    }
}
