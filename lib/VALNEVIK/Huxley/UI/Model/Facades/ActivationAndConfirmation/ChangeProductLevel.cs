using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>The product level chosen for a company file that is not activated.</summary>
    public class ChangeProductLevel
    {
        public ProductCode SelectedProductLevel { get; set; }
    }
}
