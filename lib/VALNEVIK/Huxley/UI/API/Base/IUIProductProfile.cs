/*
 * The product in use: its compliance region, product code and whether it has payroll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIProductProfile
    {
        ComplianceRegion ComplianceRegion { get; }
        ProductCode ProductCode { get; }
        bool HasPayroll { get; }
    }
}
