using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A superannuation category with the employees paid by it and those to link or unlink, saved together.</summary>
    public interface ISuperannuationPayrollCategoryContainer : IObjectContainer
    {
        ISuperannuationPayrollCategory SuperannuationPayrollCategory { get; set; }
        List<int> SelectedLinkedEmployees { get; set; }
        List<int> AddLinkedEmployees { get; set; }
        List<int> RemoveLinkedEmployees { get; set; }
    }
}
