using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    public class UIBuildItem : UIEntity<IBuildItemEvent>
    {
        private UIBuildItemLineList _lines;

        public UIBuildItem()
        {
        }

        public UIBuildItem(IBuildItemEvent businessObject) : base(businessObject)
        {
        }

        public override void InjectBusinessObject(IBuildItemEvent businessObject)
        {
            base.InjectBusinessObject(businessObject);
            _lines = null;
        }

        /// <summary>Whether the build was filled from an auto-build selection.</summary>
        public bool isFromAutoBuild { get; set; }

        /// <summary>Whether the build has changes not saved; filling it in for the user is not a change.</summary>
        public new bool IsDirty
        {
            get { return base.IsDirty; }
            set { base.IsDirty = value; }
        }

        /// <summary>The inventory journal number; cleared, the next free number is given on save.</summary>
        public string InventoryJournalNo
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(InventoryJournalNo)); }
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            set { BusinessObject.DateOccurred = value; OnPropertyChanged(nameof(DateOccurred)); }
        }

        /// <summary>The date the build had when loaded, to tell a changed date.</summary>
        public DateTime? OriginalDateOccurred { get; private set; }

        public void SetOriginalDateOccurred(DateTime date)
        {
            OriginalDateOccurred = date;
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public UIBuildItemLineList UIBuildItemLineList
        {
            get
            {
                if (_lines == null)
                {
                    _lines = new UIBuildItemLineList(BusinessObject.Lines);
                    if (Context != null)
                    {
                        _lines.SetContext(Context);
                    }
                }
                return _lines;
            }
        }
    }
}
