using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum UIExceptionCode
    {
        Unknown = 0,
        UIObjectNotFound,
        UIContextIsNull,
        UIPresenterIsNull,
        SaveCancelledByUserOnWarning,
        DeleteServiceNotFound,
        DeleteCancelledByUser,
        SecondarySaveFailed,
        RecordDeleted,
        FailureToRetrieveSelectedData,
        UI_EXCEPTION_OBJECT_NOT_FOUND,
        CardIdInvalid,
        InternalError,
        ObjectToRetrieveNotFound,
        DataRecordNotFound,
        EntityDoesNotExistException,
        RecordDeletedByAnotherUser,
        DataObjectServiceResultIsNull,
        OutOfDate,
        BT225,
        ApplicationServiceNotFound,
        SpendMoneyEventNotFound,
        TaxCodeNoLongerExist,
        FailCreateService,
        NoFrameworkContext,
        CantLoadSessionSettings,
        DeletionCancelled,
        CreateEventFromTemplateError,
        ScheduleNotFound,
        DataNotFoundError,
        DocumentNotAvailable,
        DataObjectNotFound,
        NoObjectFoundInTheSystem,
        ServiceException,
        ItemDoesNotExist,
        BalancesCustomerContainerIsNull,
        BalancesSupplierContainerIsNull,
        JobBalancesContainerIsNull,
        Service_DeleteOperation_Cancelled,
        Unknown_Error = Unknown,
        EntityNotFound = UIObjectNotFound,
    }
}
