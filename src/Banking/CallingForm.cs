namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    /// <summary>The form type that is calling the Create Rule form.</summary>
    public enum CallingForm
    {
        /// <summary>
        /// None means no calling form; Unknown means the caller is not one of the listed forms.
        /// </summary>
        None,
        Unknown,
        MatchTransactions,
        GetStatement
    }
}
