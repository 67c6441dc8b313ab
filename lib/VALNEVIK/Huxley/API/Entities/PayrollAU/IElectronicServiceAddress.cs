namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An electronic service address a self-managed fund receives contributions at.</summary>
    public interface IElectronicServiceAddress
    {
        string Alias { get; }
    }
}
