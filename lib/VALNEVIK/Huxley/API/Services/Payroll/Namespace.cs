namespace VALNEVIK.Huxley.API.Services.Payroll
{
}
