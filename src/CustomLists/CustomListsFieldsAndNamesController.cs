/*
 * Loads custom lists, custom fields and price levels from the context container, splits the lists
 * and fields into customer, supplier, employee, personal and item groups, and wraps them in one
 * flat record with validators and the container's rules attached. When changes are saved,
 * SetContainerWithObjectsToProcess merges the groups back into single lists on the container.
 * Initialization must therefore have filled the groups before any save runs.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;

namespace VALNEVIK.Huxley.UI.Controllers.CustomLists
{
    /// <summary>                                             
    /// Controller for class VALNEVIK.Huxley.ApplicationServices.Container.API.ICustomListFieldsAndNamesContainer.
    /// </summary>
    public class CustomListsFieldsandNamesController : BaseControllerBusinessObject<ICustomList, UICustomList>
    {
        /// <summary>
        /// Per-type groups filled in OnAfterInitializedController and read back when saving; each
        /// stays null until initialization has run.
        /// </summary>
        private IList<ICustomList> m_itemCustomList;
        private IList<ICustomList> m_supplierCustomList;
        private IList<ICustomList> m_customerCustomList;
        private IList<ICustomList> m_employeeCustomList;
        private IList<ICustomList> m_personalCustomList;
        private IList<ICustomField> m_itemCustomField;
        private IList<ICustomField> m_supplierCustomField;
        private IList<ICustomField> m_customerCustomField;
        private IList<ICustomField> m_employeeCustomField;
        private IList<ICustomField> m_personalCustomField;
        private IList<IPriceLevel> m_priceLevelCustomField;
        private UICustomListAndFieldsFlat  _flatDataRecord;

        /// <summary>
        /// Gets the UIContext associated with the current controller.
        /// </summary>
        public new CustomListsFieldsandNamesContext Context
        {
            get { return (CustomListsFieldsandNamesContext)base.Context; }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer  container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            var ggcontainer = container as ICustomListFieldsAndNamesContainer;

            // Groups are concatenated in the order customer, employee, personal, supplier, item,
            // and AddRange throws if a group is still null. Only entries held in the five groups
            // reach the container, so a list or field whose Type is none of the five is not sent
            // back.
            var list = new List<ICustomList>();

            list.AddRange(m_customerCustomList);
            list.AddRange(m_employeeCustomList);
            list.AddRange(m_personalCustomList);
            list.AddRange(m_supplierCustomList);
            list.AddRange(m_itemCustomList);

            var Flist = new List<ICustomField>();
            Flist.AddRange(m_customerCustomField);
            Flist.AddRange(m_employeeCustomField);
            Flist.AddRange(m_personalCustomField);
            Flist.AddRange(m_supplierCustomField);
            Flist.AddRange(m_itemCustomField);

            var Plist = new List<IPriceLevel>();
            // Price levels are copied into a new list rather than handing over the group itself.
            Plist.AddRange(m_priceLevelCustomField);

            ggcontainer.CustomFields = Flist;
            ggcontainer.CustomLists = list;
            ggcontainer.PriceLevels = Plist;

        }

        /// <summary>
        /// Saves through the base SaveChanges with a null argument and returns true whenever that
        /// call returns without throwing.
        /// </summary>
        public bool SaveAll()
        {
            SaveChanges(null);
            return true;

        }

        public UICustomListAndFieldsFlat FlatDataRecord
        {
            get { return _flatDataRecord; }
        }

        protected override void OnAfterInitializedController()
        {
            var container = Context.GetContainerObject();

            // Each Where/ToList pass copies the matching entries into a new list. For example, a
            // container holding two Customer lists and one Item list gives m_customerCustomList
            // two entries, m_itemCustomList one, and leaves the other three groups empty.
            m_itemCustomList =
                container.CustomLists.Where(c => c.Type == CustomListType.Item).ToList();
            m_customerCustomList =
                container.CustomLists.Where(c => c.Type == CustomListType.Customer).ToList();
            m_supplierCustomList =
                container.CustomLists.Where(c => c.Type == CustomListType.Supplier).ToList();
            m_employeeCustomList =
                container.CustomLists.Where(c => c.Type == CustomListType.Employee).ToList();
            m_personalCustomList =
                container.CustomLists.Where(c => c.Type == CustomListType.Personal).ToList();

            m_itemCustomField =
              container.CustomFields.Where(c => c.Type == CustomFieldType.Item).ToList();
            m_customerCustomField =
                container.CustomFields.Where(c => c.Type == CustomFieldType.Customer).ToList();
            m_supplierCustomField =
                container.CustomFields.Where(c => c.Type == CustomFieldType.Supplier).ToList();
            m_employeeCustomField =
                container.CustomFields.Where(c => c.Type == CustomFieldType.Employee).ToList();
            m_personalCustomField =
                container.CustomFields.Where(c => c.Type == CustomFieldType.Personal).ToList();

            // Price levels are not split by type; all of them go into one group.
            m_priceLevelCustomField = container.PriceLevels.ToList();

            // Argument order here is customer, supplier, employee, personal, item for both lists
            // and fields, followed by the price levels.
            _flatDataRecord = new UICustomListAndFieldsFlat(
                m_customerCustomList, m_supplierCustomList, m_employeeCustomList, m_personalCustomList, m_itemCustomList,
                m_customerCustomField, m_supplierCustomField, m_employeeCustomField, m_personalCustomField, m_itemCustomField,
                m_priceLevelCustomField
                );

            // The flat record is set up as the controller's UI model before the services and rule
            // sets are attached to it.
            SetupUIModel(_flatDataRecord);

            _flatDataRecord.SetValidators(Context.CreateService<ICustomListService>(),
                Context.CreateService<ICustomFieldService>() , Context.CreateService<IPriceLevelService>());

            // Rules come from the same container the data was read from, with one set each for
            // lists, fields and price levels.
            _flatDataRecord.InjectValidationRules(container.CustomListRules,container.CustomFieldRules,container.PriceLevelRules);

        }

   
    }
}
