/*
 * Generic lookup by integer id; extra context values can follow as params.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public interface ILookupController<IKey> where IKey : class, ILookupKey
    {
        IKey GetLookupById(int id, params object[] otherInfo);
    }
}
