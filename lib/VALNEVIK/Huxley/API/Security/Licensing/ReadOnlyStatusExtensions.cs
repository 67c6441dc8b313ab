/*
 * Treats every status other than None as read-only, including any member added later.
 */
namespace VALNEVIK.Huxley.API.Security.Licensing
{
    public static class ReadOnlyStatusExtensions
    {
        public static bool IsReadOnly(this ReadOnlyStatus status)
        {
            return status != ReadOnlyStatus.None;
        }
    }
}
