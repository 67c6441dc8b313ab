/*
 * Asynchronously validates a local company file's check-out revision; the second overload builds
 * on existing CheckinResults and makes the file optional.
 */
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public interface ICheckoutRevisionValidator
    {
        Task<CheckinResults> ValidateCheckOutRevision(IUICompanyFile localCompanyFile);

        Task<CheckinResults> ValidateCheckOutRevision(CheckinResults results, IUICompanyFile localCompanyFile = null);
    }
}
