namespace VALNEVIK.Huxley.LiveServices.API.Services.Parameters
{
    /// <summary>The parameters of an automatic online task.</summary>
    public class AutoTaskServiceParameter
    {
    }
}
