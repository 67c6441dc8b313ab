/*
 * Edits the values of one custom list at a time: GetDataObjectList returns only those container
 * values whose CustomListId matches FilterCustomList, and null until that filter is set. When the
 * controller is opened to add a record, the parent list id and an optional initial text are read
 * from the entry parameters and stamped onto each new item. After a successful save, every value
 * in DataList has its dirty flag cleared.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.UI.Model.Facades.Base;


namespace VALNEVIK.Huxley.UI.Controllers.CustomLists
{

    /// <summary>                                             
    /// Controller for class VALNEVIK.Huxley.API.Entities.ICustomListValue.
    /// </summary>
    public class CustomListsValueController : BaseControllerRootEntity<ICustomListValueService, ICustomListValue, UICustomListValueList, UICustomListValue>
    {
        public UICustomList FilterCustomList { get; set; }
        /// <summary>
        /// Initial text for new values; stays empty unless a second entry parameter is supplied in
        /// adding mode.
        /// </summary>
        private string _newValue = "";

        /// <summary>
        /// Parent list id for new values; remains 0 outside adding mode.
        /// </summary>
        int _parentCustomListId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomListsValueController"/> class.
        /// </summary>
        public CustomListsValueController()
            : base()
        {
           OnResetDataSuppressResetContextContainer = true;
        }

        /// <summary>
        /// Gets the UIContext associated with the current controller.
        /// </summary>
        public new CustomListsValueContext Context { get { return (CustomListsValueContext)base.Context; } }

        /// <summary>
        /// Gets the data object list.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<ICustomListValue> GetDataObjectList()
        {
            if (FilterCustomList == null)
                return null;

            var container = Context.GetContainerObject();
            
            if (container == null)
            {
              return null;
            }

            return PerformFiltering(container.CustomListValue, FilterCustomList.Id);
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // Parameters[0] is unboxed directly to int, so it must hold a boxed int;
            // Parameters[1], when present, is converted with ToString.
            if (EntInfo.Mode == EditMode.AddingRecord)
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Length > 0)
                    {
                        _parentCustomListId = (int) EntInfo.Parameters[0];

                      if (EntInfo.Parameters.Length>1)
                      {
                        _newValue = EntInfo.Parameters[1].ToString();
                      }
                     
                    }

                }

            }

        }

        public override ICustomListValue GetNewItem()
        {
            var o = base.GetNewItem();

            o.CustomListId = _parentCustomListId;
            // Both fields were set in OnAfterInitializedController, so an add opened with
            // parameters (7, "Red") gives a new value in list 7 with the text "Red".
            o.Value = _newValue;

            return o;
        }


        public UICustomListList  GetCustomListsByType(CustomListType type)
        {
            // Reads the container's CustomList collection, not the CustomListValue collection used
            // for the data list, and sets up the matching lists as a UI model.
            var uiList = new UICustomListList(Context.GetContainerObject().CustomList.Where(c => c.Type == type));
            SetupUIModel(uiList);
            return uiList;
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            foreach (var value in DataList)
            {
                value.ResetIsDirty();
            }
        }

        protected IEnumerable<ICustomListValue> PerformFiltering(IEnumerable<ICustomListValue> list, int customListId)
        {
           // Lazy filter, evaluated only when enumerated. Values with CustomListId 3, 5 and 3,
           // filtered on 3, yield the two entries with 3; the Select passes each element through
           // unchanged.
           var filteredList = list.Where(x => (x.CustomListId == customListId )).Select(x => x );
           return filteredList;
        }


    }
}
