/*
 * Compliance regions, many of them aliases. The aliases of AU share its value 0 (AUGeneral is 100
 * instead), the aliases of NZ share 1, NotSpecified equals Unknown at 5, and Global is Unknown +
 * 1, which is 6.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Configuration
{
    public enum ComplianceRegion
    {
        AU,
        Australia = AU,
        Australasia = AU,
        NZ,
        CA,
        MX,
        US,
        Unknown,
        NewZealand = NZ,
        ANZ = AU,
        Global = Unknown + 1,
        OnlineBusinessManager,
        Nigeria,
        Au = AU,
        Nz = NZ,
        AustralianGst = AU,
        AUGeneral = 100,
        AustralianNew = AU,
        NewZeland = NZ,
        NotSpecified = Unknown,
    }
}
