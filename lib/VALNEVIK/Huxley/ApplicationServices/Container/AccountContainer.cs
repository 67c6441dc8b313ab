/*
 * Carries an account with its profit split status and registers. It also holds two nullable
 * unlisted values, one before and one after a conversion, and null means that value was not set.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class AccountContainer : IAccountContainer
    {
        public IAccount Account { get; set; }
        public ProfitSplitStatus ProfitSplitStatus { get; set; }
        public IList<IAccountRegister> AccountRegisters { get; set; }
        public decimal? PreConvertUnlistedValue { get; set; }
        public decimal? PostConvertUnlistedValue { get; set; }
    }
}
