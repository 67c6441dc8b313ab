using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum UIExceptionCode
    {
        Unknown = 0,
        UIContextIsNull,
        UIPresenterIsNull,
        SaveCancelledByUserOnWarning,
        DeleteServiceNotFound,
        DeleteCancelledByUser,
        SecondarySaveFailed,
        RecordDeleted,
        FailureToRetrieveSelectedData,
        InternalError,
        ObjectToRetrieveNotFound,
        DataRecordNotFound,
        OutOfDate,
        TaxCodeNoLongerExist,
        UI_EXCEPTION_OBJECT_NOT_FOUND,
        CardIdInvalid,
        CurrentObjectNoLongerValid,
        CannotFindDataRecord,
        DeleteCanceledByUser,
        ObjectCannotBeLoaded,
    }
}
