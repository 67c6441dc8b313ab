using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The card container as the service hands it over.</summary>
    public class CardCompositeObject
    {
        public CardCompositeObject(ICardContainer objectContainer)
        {
            ObjectContainer = objectContainer;
        }

        public ICardContainer ObjectContainer { get; }
    }
}
