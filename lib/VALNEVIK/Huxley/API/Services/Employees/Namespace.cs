namespace VALNEVIK.Huxley.API.Services.Employees
{
}
