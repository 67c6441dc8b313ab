/*
 * Contract for unlinking a linked document; the implementer reports the outcome as a bool.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    public interface IDoInTrayUnlink
    {
        bool DoUnlink(ILinkedDocument toUnlink);
    }
}
