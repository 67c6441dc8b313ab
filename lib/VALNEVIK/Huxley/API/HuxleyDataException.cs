namespace VALNEVIK.Huxley.API
{
    /// <summary>A failure reading or writing the company file's data, such as a record not found.</summary>
    public class HuxleyDataException : HuxleyApplicationException
    {
        public HuxleyDataException(ExceptionCodes code) : base(code)
        {
        }

        public ExceptionCodes ExceptionCode => Code;
    }
}
