namespace VALNEVIK.Huxley.API.ApplicationServices.Constants
{
    /// <summary>The application exception codes that screens check for.</summary>
    public static class HuxleyApplicationExceptionCode
    {
        public const ExceptionCodes InTrayLinkedDocumentCannotBeDeleted = ExceptionCodes.InTrayLinkedDocumentCannotBeDeleted;
    }
}
