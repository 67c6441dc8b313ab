namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Asks the online onboarding service about one employee, as the signed-in user.</summary>
    public class EmployeeSelfOnboardedContainer
    {
        public int EmployeeId { get; set; }
        public string UserToken { get; set; }
        public string UserId { get; set; }
    }
}
