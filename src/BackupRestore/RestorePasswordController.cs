/*
 * Declares an empty controller that inherits all of its behaviour from BaseController.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.BackupRestore
{
    public class RestorePasswordController : BaseController
    {
    }
}
