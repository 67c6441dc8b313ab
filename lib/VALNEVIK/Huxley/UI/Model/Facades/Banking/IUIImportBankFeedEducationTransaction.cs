namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>What the screen importing bank feed lines from a file shows.</summary>
    public interface IUIImportBankFeedEducationTransaction
    {
    }
}
