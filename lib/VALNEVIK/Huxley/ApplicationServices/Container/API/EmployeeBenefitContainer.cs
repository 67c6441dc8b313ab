namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Asks the online onboarding service about employee benefits, as the signed-in user.</summary>
    public class EmployeeBenefitContainer
    {
        public string UserToken { get; set; }
        public string UserId { get; set; }
    }
}
