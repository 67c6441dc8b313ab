namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Cheques
{
    /// <summary>How a cheque is laid out; Payee puts the payee's name and address on it.</summary>
    public enum ChequeLayout
    {
        Payee,
        NoStub,
        StubTop,
        Standard,
        BusinessStubCheque
    }
}
