namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>The order whose items the next receipt is of: its id and, when the screen has it, the order itself.</summary>
    public interface IReceiveItemsResetParameters
    {
        int ReferenceId { get; set; }
        object ReferenceObject { get; set; }
    }
}
