/*
 * Presents contact alerts as a checkable to-do list and hands the Ids of the checked alerts to the
 * container for removal. Check marks are kept across a reload: OnResetData saves the checked Ids
 * into TransactionCheckStates unless IsResetData is set, and the load-completed handler restores
 * them. When objects are processed, SetContainerWithObjectsToProcess acts only for the contact-log
 * container type, and there it writes the checked Ids to ContactLogIdsToRemove.
 */
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class ContactAlertsListController : BaseControllerBusinessObject<IPresentationService, IContactAlertList, UIContactAlertItem>
    {
        private ToDoListContext Context
        {
            get { return (ToDoListContext)base.Context; }
        }

        public ContactAlertsListController()
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += ContactAlertsListController_OnDataListLoadCompleted;
            TransactionCheckStates = new Dictionary<int, bool>();
        }

        void ContactAlertsListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            // With IsResetData set, the saved states are not reapplied after the load.
            if (!IsResetData)
            {
                RestoreCheckStates();
            }
        }

        private IContactLogService _contactLogService;
        private IContactLogService ContactLogService
        {
            get
            {
                if (_contactLogService == null)
                {
                    _contactLogService = Context.CreateService<IContactLogService>();
                }

                return _contactLogService;
            }
        }

        public Dictionary<int, bool> TransactionCheckStates { get; set; }
        
        public bool IsResetData { get; set; }

        public void SaveCheckStates()
        {
            foreach (UIContactAlertItem transaction in CheckedContactLogAlerts)
            {
                // Dictionary.Add throws ArgumentException if two checked alerts share an Id.
                TransactionCheckStates.Add(transaction.Id, transaction.Checked);
            }
        }

        public void RestoreCheckStates()
        {
            if (TransactionCheckStates.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<int, bool> transaction in TransactionCheckStates)
            {
                // Saved Ids that have no row in the reloaded list are skipped.
                UIContactAlertItem facadeEntity = DataList.FirstOrDefault(x => x.Id == transaction.Key);
                if (facadeEntity != null)
                {
                    facadeEntity.Checked = transaction.Value;
                }
            }
        }

        public IEnumerable<UIContactAlertItem> CheckedContactLogAlerts
        {
            // Deferred query, re-evaluated against the current DataList on each use, including the
            // removal list built during processing.
            get { return DataList.Where(x => x.Checked); }
        }

        public int CheckedContactLogAlertCount
        {
            get { return CheckedContactLogAlerts.Count(); }
        }

        public IEnumerable<int> RemovedContactLogIds
        {
            // Read from the context on every access, with no copy kept here.
            get { return Context.RemovedContactLogIds; }
        }

        protected override IEnumerable<IContactAlertList> GetDataObjectList()
        {
            return Context.GetContainerObject().ContactAlerts;
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            if (!IsResetData)
            {
                // Cleared before saving so that the Add calls in SaveCheckStates meet no leftover
                // keys.
                TransactionCheckStates.Clear();
                SaveCheckStates();
            }
            base.OnResetData(repopulateOnly);
        }

        protected override void SetContainerWithObjectsToProcess(VALNEVIK.Huxley.API.Core.IObjectContainer container, List<UI.API.Base.IUIValidationResult> results)
        {
            // For any other container type, neither the base processing nor the removal list runs.
            if (Context.ToDoContainerType != ToDoContainerType.ContactLog)
            {
                return;
            }

            base.SetContainerWithObjectsToProcess(container, results);
            // Direct cast: it throws InvalidCastException if the container is not an
            // IToDoListContainer.
            var toDoListContainer = (IToDoListContainer)container;

            // ToList takes a snapshot of the Ids, so later changes to the check marks do not alter
            // the removal list.
            toDoListContainer.ContactLogIdsToRemove = CheckedContactLogAlerts.Select(t => t.Id).ToList();
        }
    }
}
