namespace VALNEVIK.Huxley.API.Services.SendToAccountant
{
    /// <summary>How the company file goes to the accountant: through the accountant's online portal or by e-mail.</summary>
    public enum SendToAccountantAction
    {
        SendToAccountant,
        Email
    }
}
