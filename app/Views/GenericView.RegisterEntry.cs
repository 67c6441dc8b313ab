using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The bank register's own entry, of the Register Type chosen (spend money, receive money, a sale or a purchase): its fields
    /// over the list, made anew for the type and for the account chosen, its memo, account and tax code from the card chosen; Record
    /// checks it as the controller does (what it refuses is told), records it into the account chosen through SaveChanges, and lists anew.
    /// </summary>
    public partial class GenericView
    {
        private FlowLayoutPanel _registerEntry;

        private BankRegisterController Register => Controller as BankRegisterController;

        /// <summary>The entry's own account is the account the register is of (its filter's), chosen there alone.</summary>
        private bool IsRegisterAccount(object record, PropertyInfo property)
        {
            return Register != null && ReferenceEquals(record, Register.BankRegisterObject) && property.Name == "EventAccount";
        }

        private void AddRegisterEntry(FlowLayoutPanel buttons)
        {
            var register = Register;
            if (register?.BankRegisterFilter == null)
            {
                return;
            }
            // The entry stands beside the register's filter, in the rows over the list that scroll within half the screen, wide enough for both.
            Width = 900;
            _registerEntry = new FlowLayoutPanel { AutoSize = true };
            Controls.OfType<FlowLayoutPanel>().Last(p => p.Dock == DockStyle.Top).Controls.Add(_registerEntry);
            register.BankRegisterFilter.AccountIdChanged += (sender, e) => Perform(() =>
            {
                if (register.BankRegisterFilter.AccountId is int account)
                {
                    register.UpdateAccountContainerById(account);
                }
                ShowRegisterEntry(true);
            });
            ShowRegisterEntry(true);
            if (!IsReadOnly)
            {
                AddButton(buttons, "Record", () => Perform(RecordRegisterEntry));
            }
        }

        /// <summary>The entry's fields; made anew (a blank entry of the type chosen, numbered for the account) where asked.</summary>
        private void ShowRegisterEntry(bool anew)
        {
            var register = Register;
            if (_registerEntry == null || register == null)
            {
                return;
            }
            if (anew)
            {
                register.ResetInputs();
            }
            _registerEntry.Controls.Clear();
            if (register.BankRegisterObject is IUIObject entry)
            {
                _registerEntry.Controls.Add(CreateFieldGroup(register.RegisterType.ToString(), entry));
                ((INotifyPropertyChanged)entry).PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "Card" && entry.GetType().GetProperty("Card").GetValue(entry) is UICardLookup card)
                    {
                        Perform(() => register.SetUIDisplayOnCardSelection((UICard)card.GetUIEntityFromLookup()));
                    }
                };
            }
        }

        private void RecordRegisterEntry()
        {
            var register = Register;
            var entry = register.BankRegisterObject as IUIObject;
            if (entry == null)
            {
                return;
            }
            var errors = register.ValidateHelperObject(register.BankRegisterObject).Where(r => r.Severity == API.Core.Validation.Severity.Error).ToList();
            if (errors.Count > 0)
            {
                _alert.Show(MessageBoxAlertType.Error, string.Join(Environment.NewLine, errors.Select(r => r.Message)), Text);
                return;
            }
            var result = register.SaveChanges(new IUIObject[] { entry });
            if (result != null && !result.SaveSuccess)
            {
                return;
            }
            _refreshMethod?.Invoke(new UINotificationArgs(Controller.EntInfo));
            ShowRegisterEntry(true);
            Relist();
        }
    }
}
