namespace VALNEVIK.Huxley.API.Enums.MPS.ImportAssist
{
    /// <summary>What importing does with a statement line.</summary>
    public enum PaymentProcessStatusType
    {
        /// <summary>Not recorded: no sale matched, or it pays more than is owed.</summary>
        NotProcessed,
        /// <summary>Recorded, settling the sale.</summary>
        Processed,
        /// <summary>Recorded, but the sale is left with a balance owing.</summary>
        ProcessedWithWarning
    }
}
