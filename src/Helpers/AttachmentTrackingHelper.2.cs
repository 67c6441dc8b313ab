using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
}
