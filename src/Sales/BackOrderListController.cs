/*
 * Backs a back-order list whose data arrives through the entity info parameters: slot 0 holds the
 * list action and slot 1 holds the finished list of summaries. The caller must fill both slots
 * before the list loads. It also reports whether multi-location handling applies.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.MultiLocation;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class BackOrderListController : BaseControllerBusinessObject<IBackOrderListSummary, UIBackOrderList>
    {
        protected override void OnAfterDataRecordCreated(UIBackOrderList dataRecord)
        {
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIBackOrderList, IBackOrderListSummary> list)
        {
        }

        /// <summary>
        /// The list is not fetched here. The cast throws if slot 1 holds an object that is not an
        /// IList of summaries.
        /// </summary>
        protected override IEnumerable<IBackOrderListSummary> GetDataObjectList()
        {
            return (IList<IBackOrderListSummary>)EntInfo.Parameters[1];
        }

        public BackOrderListAction Action
        {
            get { return (BackOrderListAction)EntInfo.Parameters[0]; }
            set { EntInfo.Parameters[0] = value; }
        }

        public bool UseMultiLocation
        {
            get
            {
                // Only the ARTouch product checks locations. Every other product returns false
                // without creating the location service.
                if (Context.ProductProfile.ProductCode != ProductCode.ARTouch)
                {
                    return false;
                }

                var multiLocationService = ((IServiceCreator)Context).CreateService<IPresentationLocationService>(false);
                return multiLocationService.IsMultiLocation();
            }
        }
    }
}
