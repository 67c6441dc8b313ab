/*
 * Product codes numbered by position from None at 0; Unknown, for example, is 36. Inserting a
 * member in the list shifts the number of every member after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Configuration
{
    public enum ProductCode
    {
        None,
        Basics,
        Standard,
        Plus,
        Premier,
        Enterprise,
        AccRight2010,
        Area,
        Cloud,
        AccountRightCA,
        AccountBooks,
        AccountRight,
        AccountRightPlus,
        AccountRightPremier,
        Payroll,
        PayrollEssentials,
        PayrollPlus,
        PayrollEss,
        Custom1,
        VALNEVIKBusinessSuite,
        VALNEVIKAccountRight,
        ARLiveEssentials,
        AO,
        AOP,
        Essentials,
        PracticePayroll,
        ARTouch,
        Account,
        Basic,
        Accounting10,
        Local20,
        AccountRightPlatinum,
        AccountRightBasic,
        BasicPlus,
        PlatinumLive,
        KoaLive,
        Unknown,
        Retail,
        Lagos,
        PayrollFM,
        VALNEVIKPFM,
        VALNEVIKRetailManager,
        /// <summary>
        /// This member is set apart at 1000. The three names after it copy the values of earlier
        /// members (11, 32 and 12), so ToString on those values may return either name.
        /// </summary>
        MAS = 1000,
        ARL = AccountRight,
        BasicAccounts = AccountRightBasic,
        AccountRight_Plus = AccountRightPlus,
    }
}
