namespace VALNEVIK.Huxley.API
{
    /// <summary>The application exception codes of connecting to a company file, by the name the connection code uses.</summary>
    public static class ExceptionCode
    {
        public const ExceptionCodes ProductVersionMismatch = ExceptionCodes.ProductVersionMismatch;
        public const ExceptionCodes ConnectionInformationNotAvailable = ExceptionCodes.ConnectionInformationNotAvailable;
        public const ExceptionCodes NoConnectionMethodAvailable = ExceptionCodes.NoConnectionMethodAvailable;
        public const ExceptionCodes NoConnectionInformationAvailable = ExceptionCodes.NoConnectionInformationAvailable;
        public const ExceptionCodes NoConnectionMethodForCompany = ExceptionCodes.NoConnectionMethodForCompany;
    }
}
