using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A controller of one record, whatever its type.</summary>
    public interface IControllerBusinessObject : IController
    {
        bool IsDataRecordLoaded { get; }
        IUIObject GetDataRecord();
        ValidationState Validate(IUIValidatable entity);
    }

    public interface IControllerBusinessObject<TUIEntList, TUIEnt> : IControllerObjects<TUIEntList, TUIEnt>, IControllerBusinessObject
    {
        TUIEnt DataRecord { get; }
        void InvokeInjectDataRecord(IUIObject dataRecord);
        SaveResult SaveChanges(IEnumerable<IUIObject> entitiesToSave);
        void DeleteItem(IUIObject entityToDelete);
        ValidationState ValidateDataRecord();
        event ValidationStatusChangedHandler ValidationStatusChanged;
        event ActionValidationResultHandler ActionValidationResult;
        event SaveWarningDelegate OnSaveWarningsHandler;
        event DeleteWarningDelegate OnDeleteWarningsNotification;
    }
}
