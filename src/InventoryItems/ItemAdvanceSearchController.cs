/*
 * Holds the three advanced item-search criteria (description, primary supplier, supplier item
 * number) for a search screen, and seeds them from the entity info's first parameter after
 * initialization. The controller's three string properties read and write straight through to
 * whichever settings object ItemAdvanceSearchSettings holds at the time, so replacing that object
 * changes what they return. ItemAdvanceSearchSetting is the default backing store and starts every
 * field as an empty string.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class ItemAdvanceSearchController : BaseController 
    {
        private IItemAdvanceSearchSetting _itemAdvanceSearchSettings = new ItemAdvanceSearchSetting();

        public string Description
        {
            get { return _itemAdvanceSearchSettings.Description; }
            set { _itemAdvanceSearchSettings.Description = value; }
        }

        public string PrimarySupplier
        {
            get { return _itemAdvanceSearchSettings.PrimarySupplier; }
            set { _itemAdvanceSearchSettings.PrimarySupplier = value; }
        }

        public string SuppItemNumber
        {
            get { return _itemAdvanceSearchSettings.SuppItemNumber; }
            set { _itemAdvanceSearchSettings.SuppItemNumber = value; }
        }

        public IItemAdvanceSearchSetting ItemAdvanceSearchSettings
        {
            get { return _itemAdvanceSearchSettings; }
            set { _itemAdvanceSearchSettings = value;}
        }

        protected override void OnAfterInitializedController()
        {
            if (EntInfo.Parameters != null)
            {
                // Only the first parameter is read, and its values are copied into this
                // controller's own settings object rather than adopting the passed object, so
                // later edits here do not change the caller's instance.
                var Setting = (IItemAdvanceSearchSetting)EntInfo.Parameters[0];
                if (Setting != null)
                {
                    Description = Setting.Description;
                    PrimarySupplier = Setting.PrimarySupplier;
                    SuppItemNumber = Setting.SuppItemNumber;
                }
            }
        }
    }

    public class ItemAdvanceSearchSetting : IItemAdvanceSearchSetting
    {
        /// <summary>
        /// Starting at empty rather than null means a fresh setting carries blank criteria.
        /// </summary>
        private string _description= string.Empty;
        private string _primarySupplier= string.Empty;
        private string _suppItemNumber= string.Empty;
        
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string PrimarySupplier
        {
            get { return _primarySupplier; }
            set { _primarySupplier = value; }
        }

        public string SuppItemNumber
        {
            get { return _suppItemNumber; }
            set { _suppItemNumber = value; }
        }

    }
}
