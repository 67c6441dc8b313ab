using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>A company file is always written in the format of the program that has it open, so both versions are the program's.</summary>
    public class CompanyFileApplication : IUICompanyFileApplication
    {
        public Version Version => typeof(CompanyFileApplication).Assembly.GetName().Version;

        public Version FileVersion => Version;
    }
}
