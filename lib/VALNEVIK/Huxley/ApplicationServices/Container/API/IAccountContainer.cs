using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An account with its monthly registers, saved together.</summary>
    public interface IAccountContainer : IObjectContainer
    {
        IAccount Account { get; set; }
        ProfitSplitStatus ProfitSplitStatus { get; }
        IList<IAccountRegister> AccountRegisters { get; set; }

        /// <summary>Activity before the registers shown, dated before the conversion date.</summary>
        decimal? PreConvertUnlistedValue { get; }

        /// <summary>Activity before the registers shown, dated on or after the conversion date.</summary>
        decimal? PostConvertUnlistedValue { get; }
    }
}
