namespace VALNEVIK.Huxley.API.Entities.PayrollAU.PayrollTax
{
}
