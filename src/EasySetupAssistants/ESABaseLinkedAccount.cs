/*
 * Linked accounts controller for the setup assistant that saves only edited default account
 * settings and can carry pending choices across a reload. A caller backs up a setting with
 * BackupItem before the list reloads. OnAfterDataListLoaded then writes each backed-up account id
 * onto the row with the same setting type, marks that row dirty and empties the backup. Because
 * SaveChangesFilterObjectsToSave passes on only dirty UIDefaultAccount objects, the restored rows
 * go into the next save.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;

// ReSharper disable once CheckNamespace

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants 
{
    public class ESABaseLinkedAccount
        : LinkedAccountsController
    {
        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            // Objects of other types are dropped along with clean ones.
            return uiObjectsToSave.OfType<UIDefaultAccount>().Where(x => x.Dirty == true);
        }

        readonly List<BackupDefaultAccountSetting> _backupList = new List<BackupDefaultAccountSetting>();

        protected override void OnAfterDataListLoaded(UIDefaultAccountList list)
        {

            if (_backupList.Count <= 0) return;
            foreach (BackupDefaultAccountSetting backupItem in _backupList)
            {
                var item = backupItem;
                // First throws if the reloaded list has no row for a backed-up setting type. The
                // local copy gives the lambda its own variable on each pass.
                UIDefaultAccount dataItem = list.First(x => x.BusinessObject.SettingType == item.SettingType);
                dataItem.BusinessObject.AccountId = backupItem.AccountId;
                dataItem.BusinessObject.SettingType = backupItem.SettingType;
                // Setting Dirty lets the save filter pick up this row. The backed-up ChangeCtr is
                // not written back.
                dataItem.Dirty = true;
            }
            _backupList.Clear();
        }
        protected void BackupItem(UIDefaultAccount accountSetting)
        {
            _backupList.Add(new BackupDefaultAccountSetting
            {
                AccountId = accountSetting.BusinessObject.AccountId,
                SettingType = accountSetting.BusinessObject.SettingType,
                ChangeCtr = accountSetting.ChangeCtr
            });
        }
        /// <summary>
        /// Value holder for the backup.
        /// </summary>
        class BackupDefaultAccountSetting : IDefaultAccountSetting
        {
            public BackupDefaultAccountSetting()
            {
                if (ObjectPropertyChanged != null)
                {
                    ObjectPropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(""));
                }
            }
            #region IDefaultAccountSetting Members

            /// <summary>
            /// The type of the default account setting. 
            /// </summary>
            public DefaultAccountSettingType SettingType { get; set; }

            /// <summary>
            /// The id of the account to be used as the default.
            /// </summary>
            public int? AccountId { get; set; }

            #endregion

            #region INotifyObjectPropertyChanged Members

            public event System.ComponentModel.PropertyChangedEventHandler ObjectPropertyChanged;

            #endregion

            #region IRowVersion Members

            /// <summary>
            /// Used to check if the object has changed in the database while the 
            /// object was on the client.
            /// </summary>
            public byte[] ChangeCtr { get; set; }

            #endregion
        }
    }
}
