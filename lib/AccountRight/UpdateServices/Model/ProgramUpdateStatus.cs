/*
 * The outcome of a program update, where success is the only value.
 */
namespace AccountRight.UpdateServices.Model
{
    public enum ProgramUpdateStatus
    {
        Success
    }
}
