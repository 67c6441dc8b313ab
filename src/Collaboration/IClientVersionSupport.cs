/*
 * Answers in one bool call whether the client version is supported.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Collaboration
{
    public interface IClientVersionSupport
    {
        bool IsClientVersionSupported();
    }
}
