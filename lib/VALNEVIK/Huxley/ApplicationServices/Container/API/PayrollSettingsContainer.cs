namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A change of the company's default super fund, told as the signed-in user.</summary>
    public class PayrollSettingsContainer
    {
        public int? ExistingSuperFund { get; set; }
        public int? UpdatedSuperFund { get; set; }
        public string UserToken { get; set; }
        public string UserId { get; set; }
    }
}
