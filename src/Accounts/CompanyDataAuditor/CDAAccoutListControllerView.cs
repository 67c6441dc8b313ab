using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Account;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts.CompanyDataAuditor
{
  /// <summary>
  /// View class which provides the dataset to the
  /// Grid Control for displaying the rows
  /// </summary>
  internal class CDAAccoutListControllerView : SimplePresentationController<IPresentationAccountsService, UIAccountSummary, IAccountsSummary>
  {
    #region Fields

    // Handles when to reload the datasource on Notification
    internal bool _needRefresh = true;
    #endregion
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CDAAccoutListControllerView"/> class.
    /// </summary>
    /// <param name="context">The context.</param>
    internal CDAAccoutListControllerView(IUIContext context)
      : base(context, new[] { typeof(IAccount) })
    {
    }

    #endregion

    /// <summary>
    /// While a reload is already pending, every notification passes through. Otherwise only deletes
    /// and inserts or updates of accounts already in the list pass; all other notification kinds
    /// are suppressed.
    /// </summary>
    protected override void OnBeforeNotificationRaised(INotificationContext context, System.ComponentModel.CancelEventArgs e)
    {
      base.OnBeforeNotificationRaised(context, e);

      if (e.Cancel || this._needRefresh)
        return;

      if (context is BusinessObjectChangeNotificationContext)
      {
        var boContext =  context as BusinessObjectChangeNotificationContext;
        if ((boContext.ChangeAction == EntityChangeAction.Insert || boContext.ChangeAction == EntityChangeAction.Update)
            && DataView.Cast<UIAccountSummary>().FirstOrDefault(a => a.Id == boContext.RecordId) == null)
          e.Cancel = true;
      }
      else
        e.Cancel = true;

      // A notification that passes marks the view as needing a reload, so the following
      // notifications pass too until DoWork reloads it.
      this._needRefresh = !e.Cancel;
    }

    #region Implementation
    /// <summary>
    /// Does the in background thread.
    /// </summary>
    /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
    protected override void DoWork(DoWorkEventArgs e)
    {
      // Lists balance-sheet accounts that are bank or liability accounts, or that have been
      // reconciled at least once.
      IEnumerable<IAccountsSummary> list = ObjectService.GetAccountsSummary(AccountType.Balance).Where(a =>
        a.SubType == SubAccountType.Bank || a.SubType == SubAccountType.Liability || a.LastReconcileDate.HasValue);
      
      // Clearing the flag here makes later notifications filtered again once the fresh list is
      // loaded.
      this._needRefresh = false;
      e.Result = list;
    }
    #endregion
  }
}
