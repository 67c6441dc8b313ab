namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    /// <summary>How a marked-up price is rounded: to the cent, to a multiple of an amount, or to end in an amount.</summary>
    public enum RoundingMethod
    {
        RoundTo,
        MultipleOf,
        EndIn
    }
}
