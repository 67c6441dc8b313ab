/*
 * Links a second card to a primary card through a card-pair record. GetNewItem takes the pair from
 * the context's new container. OnAfterDataRecordCreated then seeds the record's primary card from
 * the first entry parameter. When the container is later filled for processing, the record's pair
 * is copied in only if the container has no pair yet and the record can be saved. Online
 * backup/restore status comes from a helper that is either injected or built from Context on first
 * use.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Combine;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Controllers.Utils.Cards;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class CombineCardsController : BaseControllerBusinessObject<ICombineCardsService,
        ICardPair, UICardPair>, IOnlineBackupRestoreEnabled
    {
        /// <summary>
        /// Injected by the one-argument constructor; when the parameterless constructor is used it
        /// stays null until IsOnlineBackupRestoreEnabled builds one from Context.
        /// </summary>
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;

        public CombineCardsController() { }
        public CombineCardsController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper
                ?? throw new ArgumentNullException("onlineBackupRestoreHelper");
        }

        /// <summary>
        /// Hides the base Context with a direct cast, so any other context type throws
        /// InvalidCastException here.
        /// </summary>
        public new CombinedCardsContext Context => (CombinedCardsContext)base.Context;

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // The base fills the container first; the steps below only add the card pair on top of
            // that.
            base.SetContainerWithObjectsToProcess(container, results);

            var objectContainerAll = container as ICombinedCardsContainer;

            if (objectContainerAll == null)
            {
                return;
            }

            // A pair already in the container is kept, so the record's pair only goes into an
            // empty slot.
            if (objectContainerAll.CardPair != null)
            {
                return;
            }

            // When the record cannot be saved, the container is left without a pair.
            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            objectContainerAll.CardPair = DataRecord.BusinessObject;
        }

        public override ICardPair GetNewItem()
        {
            var container = Context.GetNewContainerObject() as ICombinedCardsContainer;

            // Both a non-pair container and a container with no pair raise GetNewItemFailed
            // instead of returning null.
            if (container == null || container.CardPair == null)
                throw new HuxleyUIException(UIExceptionCode.GetNewItemFailed);

            return container.CardPair;
        }

        protected override void OnAfterDataRecordCreated(UICardPair dataRecord)
        {
            // Only an int first parameter selects a card; missing, empty or non-int parameters
            // leave the record as created. Example: Parameters {42} gives GetCardByID(42) as
            // PrimaryCard.
            if (EntInfo.Parameters == null || EntInfo.Parameters.Length == 0)
                return;

            if (!(EntInfo.Parameters[0] is int))
                return;

            var id = (int)EntInfo.Parameters[0];
            var card = this.GetCardByID(id);
            dataRecord.PrimaryCard = card;
        }

        public bool IsOnlineBackupRestoreEnabled()
        {
            if (_onlineBackupRestoreHelper == null)
            {
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);
            }
            return _onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
        }
    }
}
