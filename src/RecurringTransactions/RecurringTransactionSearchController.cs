/*
 * Declares the recurring-transaction search controller, which adds no fields, properties or
 * methods of its own. Everything it can do comes from BaseController.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Admin;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.UseCaseModel;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Decorators;
using VALNEVIK.Huxley.UI.Controllers.CrudHelper;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions.Search;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Model;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Has an empty body, so any behaviour depends entirely on BaseController.
    /// </summary>
    public class RecurringTransactionSearchController : BaseController
    {
    }
}
