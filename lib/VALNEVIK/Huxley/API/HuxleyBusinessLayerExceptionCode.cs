namespace VALNEVIK.Huxley.API
{
    /// <summary>The exception codes the business layer's online payment services raise.</summary>
    public static class HuxleyBusinessLayerExceptionCode
    {
        public const ExceptionCodes MSuperAuthenticationTokenMissing = ExceptionCodes.MSuperAuthenticationTokenMissing;
    }
}
