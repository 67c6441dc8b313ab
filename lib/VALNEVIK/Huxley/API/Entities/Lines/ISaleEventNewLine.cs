namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A new amount line of a sale being entered, both as the line it is and as a line of its sale.</summary>
    public interface ISaleEventNewLine : ISaleEventFinancialLine, ISaleEventLine
    {
    }
}
