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
        /// <summary>Saves the records given; a screen known only as one that saves can be asked to.</summary>
        SaveResult SaveChanges(IEnumerable<IUIObject> entitiesToSave);
        event SaveWarningDelegate OnSaveWarningsHandler;
    }

    public interface IControllerBusinessObject<TUIEntList, TUIEnt> : IControllerObjects<TUIEntList, TUIEnt>, IControllerBusinessObject
    {
        TUIEnt DataRecord { get; }
        void InvokeInjectDataRecord(IUIObject dataRecord);
        void DeleteItem(IUIObject entityToDelete);
        ValidationState ValidateDataRecord();
        event ValidationStatusChangedHandler ValidationStatusChanged;
        event ActionValidationResultHandler ActionValidationResult;
        event DeleteWarningDelegate OnDeleteWarningsNotification;
    }
}
