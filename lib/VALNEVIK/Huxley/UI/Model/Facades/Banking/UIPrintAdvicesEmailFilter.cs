namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>The remittance advices asked for when they are sent by e-mail.</summary>
    public class UIPrintAdvicesEmailFilter : UIPrintAdvicesFilter
    {
    }
}
