namespace VALNEVIK.Huxley.API.Enums.MPS.ImportAssist
{
    /// <summary>How a statement line matches the company's sales.</summary>
    public enum PaymentResultType
    {
        /// <summary>No invoice or order carries the line's number.</summary>
        Unknown,
        /// <summary>It pays part of what is owed: the sale stays open.</summary>
        Valid,
        /// <summary>It pays all that is owed: the sale is closed.</summary>
        Paid,
        /// <summary>It pays more than is owed, or the sale is paid already: to be entered by hand.</summary>
        Manual
    }
}
