using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// Screens of the Screens menu and what they offer: id fields named for another record than the one they choose, and the steps
    /// a screen's code takes for itself (as it opens, when a field changes) run then rather than from a button.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The record an id field chooses where its name does not name it: the activity log's provider card, Find Transactions' employee, invoice and bill.</summary>
        private static readonly Dictionary<string, Type> IdRecords = new Dictionary<string, Type>
        {
            { "ProviderCardId", typeof(API.Entities.ICard) }, { "EmployeeID", typeof(API.Entities.ICard) }, { "InvoiceID", typeof(API.Entities.ISaleEvent) }, { "BillID", typeof(API.Entities.IPurchaseEvent) },
        };

        /// <summary>
        /// The steps a screen's code takes when a field of its record changes, as its view ran them: the pay period's timesheets listed anew for its dates,
        /// a historical sale's or purchase's terms and accounts taken from the card chosen.
        /// </summary>
        private static readonly Dictionary<Type, (string[] Fields, string Step)> FieldSteps = new Dictionary<Type, (string[], string)>
        {
            { typeof(UI.Controllers.Payroll.ProcessPayroll.ARLive.SelectPayPeriodController), (new[] { "PayPeriodStart", "PayPeriodEnd" }, "ReloadPayrollTimesheetSummaries") },
            { typeof(UI.Controllers.SalesAndPurchases.HistoricalSaleController), (new[] { "Card" }, "SetCardDefaults") },
            { typeof(UI.Controllers.SalesAndPurchases.HistoricalPurchaseController), (new[] { "Card" }, "SetCardDefaults") },
        };

        /// <summary>Runs the screen's step each time one of its fields changes.</summary>
        private void JoinFieldSteps()
        {
            if (DataRecord is INotifyPropertyChanged record && FieldSteps.TryGetValue(Controller.GetType(), out var step))
            {
                var method = Controller.GetType().GetMethod(step.Step, Type.EmptyTypes);
                record.PropertyChanged += (sender, e) => { if (step.Fields.Contains(e.PropertyName)) Perform(() => { method.Invoke(Controller, null); RefreshData(); }); };
            }
        }
    }
}
