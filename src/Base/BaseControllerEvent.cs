using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Base.IORM;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    /// <summary>
    /// Use when UIFacade is derived from UIEvent
    /// </summary>
    /// <typeparam name="IServ">ObjectService for the controller object</typeparam>
    /// <typeparam name="IEventObj">eg IExpensesCreditVendor</typeparam>
    /// <typeparam name="UIEntEvent">VALNEVIK.Huxley.UI.Model.Facades.Base.UIEvent, eg UIExpensesCreditVendor</typeparam>
    // VALNEVIK.Huxley.UI.Model.Facades.Base.UIEntityList
    public abstract class BaseControllerEvent<IServ, IEventObj, UIEntEvent> :
        BaseControllerEvent<IServ, IEventObj, UIEntityList<UIEntEvent, IEventObj>, UIEntEvent>
        where IEventObj : class, IBusinessEventBase
        where UIEntEvent : class, IUIEntity<IEventObj>
        where IServ : class, IEventService<IEventObj>
    { }

    /// <summary>
	/// Provides a base class for controlling event objects
	/// For example business objects like ExpensesCreditVendor, ImportMerchandise
	/// </summary>
	/// <typeparam name="IServ">Service Interface, e.g. IExpensesCreditVendor</typeparam>
	/// <typeparam name="IEventObj">Business Object Interface, e.g. IExpensesCreditVendor</typeparam>
    /// <typeparam name="UIEntEventList"> UI Facade Business Object List, e.g. UIEventList UIEntityList&lt;UICreditVendorExpense, IExpensesCreditVendor&gt;</typeparam>
	/// <typeparam name="UIEntEvent">UI Facade Business Object, e.g. UIExpensesCreditVendor : UIEvent (which is derived from UIEntity)</typeparam>
    public abstract class BaseControllerEvent<IServ, IEventObj, UIEntEventList, UIEntEvent> :
		BaseControllerRootEntity<IServ, IEventObj, UIEntEventList, UIEntEvent>,
		IControllerEvent<UIEntEventList, UIEntEvent>
        where IEventObj : class, IBusinessEventBase
        where UIEntEventList : class, IUIEntityList<UIEntEvent, IEventObj>
		where UIEntEvent : class, IUIEntity<IEventObj>
        where IServ : class, IEventService<IEventObj>
    {
        /// <summary>
        /// when UIFacade is derived from UIEvent, this function should be called when loading a data record has finished loading
        /// </summary>
        /// <param name="dataRecord"></param>
        protected override void OnAfterDataRecordLoaded(UIEntEvent dataRecord)
        {
            // The event id is recorded before the base handler runs, so anything the base triggers
            // can already read LoadedEventId. The record and its BusinessObject must not be null
            // here.
            LoadedEventId = dataRecord.BusinessObject.EventId;
            base.OnAfterDataRecordLoaded(dataRecord);
        }
        protected string LoadedEventId { get; set; }

        /// <summary>
        /// Retrieves journal transactions that pretend to depict a journal journal preview for this object.
        /// </summary>
        /// <param name="evt"></param>
        /// <returns></returns>
        public IEnumerable<UIJournalTransaction> PreviewEvent(UIEntEvent evt)
        {
            // A null event gives null, not an empty list, so callers must check for both.
            if (evt == null) return null;
            var javails = ObjectService.PreviewEvent(evt.BusinessObject);
            IList<UIJournalTransaction> rt = new List<UIJournalTransaction>();
            // Each service journal item is wrapped in order. The list is built eagerly, so the
            // service sequence is enumerated only once.
            foreach (var javail in javails)
            {
                rt.Add(new UIJournalTransaction(javail));
            }

            return rt;
        }

        #region Overrides of BaseControllerObjects<IProjectManager,IProject,VALNEVIK.Huxley.UI.Model.Facades.Base.UIEvent<IProject>>

		/// <summary>
		/// Called only from DataRecord
        /// ** DO NOT CALL manually **
		/// </summary>
		public override IEventObj GetDataObject()
		{
			try
			{
				// The wait message is shown only on the first reversal load. _shownLoadReversal
				// then stays true for the controller's life, so later reloads run without it.
				// DoEvents lets the form paint the message before the blocking service call.
				if (InReversalMode && !_shownLoadReversal)
				{
					ReverseTransactionProgress.ShowReverseTransactionPleaseWait();
					System.Windows.Forms.Application.DoEvents();
				}
                var rt = base.GetDataObject();
                // In reversal mode the stored record is loaded first and the service builds its
                // reversal from it. The reversal, not the stored record, becomes the data object.
                if (InReversalMode)
                    return ObjectService.GetReversal(rt);
                return rt;                
			}
			finally
			{
                // This runs in finally, so the wait message is hidden even when loading or
                // reversing throws.
                if (InReversalMode && !_shownLoadReversal)
				{
					_shownLoadReversal = true;
				    ReverseTransactionProgress.HideReverseTransactionPleaseWait();
				    System.Windows.Forms.Application.DoEvents();
				}
			}
		}

        private bool _shownLoadReversal;

		#endregion

		#region Overrides of BaseControllerObjects<IProjectManager,IProject,UIProject>

		/// <summary>
		/// Returns a boolean value indicating if this
		/// controller requires its save changes method be invoked
		/// </summary>
		/// <returns></returns>
		public virtual bool RequireSaveChanges()
		{
            // When transactions are not changeable, a copy needs saving only in reversal mode.
            // Every other mode, and every mode when transactions are changeable, requires a save.
            if (!CompanyPreferences.ChangeableTransactions)
            {
                return EntInfo.Mode == EditMode.Copy ? InReversalMode : true;
            }

            return true;
		}

		public bool InReversalMode { get; set; }

		public void LoadReversal()
		{
			// The current record is kept before ResetData drops the list. Reversal mode is set
			// after the reset, so the next GetDataObject loads a reversal while
			// OnAfterLoadReversal still gets the original.
			var data = DataRecord;
			ResetData();
		    InReversalMode = true;
		    OnAfterLoadReversal(data);
		}

        public bool IsFinanciallyEditable(UIEntEvent busEvent)
        {
            // A null event is treated as not editable instead of being passed to the service.
            if (busEvent == null) return false;
            return ObjectService.IsFinanciallyEditable(busEvent.BusinessObject);
        }

        protected virtual void OnAfterLoadReversal(UIEntEvent orginal)
        {
        }
        #endregion

    }
}
