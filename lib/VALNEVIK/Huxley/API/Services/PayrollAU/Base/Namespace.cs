namespace VALNEVIK.Huxley.API.Services.PayrollAU.Base
{
}
