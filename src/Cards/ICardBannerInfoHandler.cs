/*
 * Returns a CardInfoBannerDetail through its single method.
 */
using VALNEVIK.Huxley.UI.API.Adapters;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public interface ICardBannerInfoHandler
    {
        CardInfoBannerDetail GetBannerDetails();
    }
}
