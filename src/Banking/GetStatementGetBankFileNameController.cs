/*
 * Declares a controller that adds no members of its own, so all of its behaviour comes from
 * BaseController.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class GetStatementGetBankFileNameController : BaseController
    {
    }
}
