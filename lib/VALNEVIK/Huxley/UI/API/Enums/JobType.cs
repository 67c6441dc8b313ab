/*
 * Kinds of job. Unknown is zero and therefore the default value.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum JobType
    {
        Unknown,
        NonHeader,
        HeaderOny,
    }
}
