using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IControllerBusinessObject<TUIEntList, TUIEnt> : IControllerObjects<TUIEntList, TUIEnt>
    {
        TUIEnt DataRecord { get; }
        bool IsDataRecordLoaded { get; }
        IUIObject GetDataRecord();
        void InvokeInjectDataRecord(IUIObject dataRecord);
        SaveResult SaveChanges(IEnumerable<IUIObject> entitiesToSave);
        void DeleteItem(IUIObject entityToDelete);
        ValidationState Validate(IUIValidatable entity);
        ValidationState ValidateDataRecord();
        event ValidationStatusChangedHandler ValidationStatusChanged;
        event ActionValidationResultHandler ActionValidationResult;
        event SaveWarningDelegate OnSaveWarningsHandler;
        event DeleteWarningDelegate OnDeleteWarningsNotification;
    }
}
