/*
 * Benefits link result: a nullable success flag and the link itself.
 */
namespace VALNEVIK.Huxley.API.Services.Flare
{
    public interface IEmployeeBenefitsUrl
    {
        bool? Success { get; }
        string BenefitsUrl { get; }
    }
}
