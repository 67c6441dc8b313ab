/*
 * Empty print invoices controller; all behaviour comes from BaseController.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Sales;

public class PrintInvoicesController : BaseController
{
}
