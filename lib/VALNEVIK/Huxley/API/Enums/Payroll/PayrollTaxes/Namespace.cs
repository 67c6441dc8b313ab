namespace VALNEVIK.Huxley.API.Enums.Payroll.PayrollTaxes
{
}
