/*
 * Flag sets for license key types, subtypes and search states. AlmSession turns such a value into
 * uppercase hex without prefix for search clauses, so SearchType.Enterprise is sent as "4".
 */
using System;

namespace Siemens.Automation.Licensing.Alm
{
    [Flags]
    public enum SearchType : long
    {
        Single =    1,  // 1
        Floating =  2,  //10
        Enterprise = 4,  //100
        Upgrade =   8,  //1000
        MissingLicenseKey = 0x10,//10000 
        SoftwareNeedLicense = 0x20,//100000 
        SoftwareDontNeedLicense = 0x40, //1000000
        /// <summary>
        /// These aliases reuse the base values, so Demo equals Single and Trial equals Floating.
        /// ToString on such a value may show either name, while the hex sent in a clause is the
        /// same.
        /// </summary>
        Demo = Single,
        Trial = Floating,
        Rental = Enterprise,
        PayPerUse = Upgrade,
        CountRelevant = MissingLicenseKey,
        PowerPack = SoftwareNeedLicense,
        Unlimited = SoftwareDontNeedLicense,
        CountableObjects = 0x80,
        /// <summary>
        /// 1 &lt;&lt; 15 is 32768, sent as "8000".
        /// </summary>
        FixedSite = 1 << 15
    }

    [Flags]
    public enum KeyBaseType
    {
        Single       = 0x01,
        Floating     = 0x02,
        Enterprise   = 0x04,
        Upgrade      = 0x08,
        MissingLicenseKey       = 0x10,
        SoftwareNeedLicense     = 0x20,
        SoftwareDontNeedLicense = 0x40
    }

    [Flags]
    public enum KeySubType
    {
        Demo           = 0x01,  // Demonstration    ~ Single
        Trial          = 0x02,  // Trial            ~ Floating
        Rental         = 0x04,  // Miet-/Leihlizenz ~ Enterprise
        PayPerUse      = 0x08,  // PayPerUse        ~ Upgrade      
        CountRelevant  = 0x10,  // count borrowed instances
        PowerPack      = 0x20,  // need License     ~ SoftwareNeedLicense
        Unlimited      = 0x40,  // doNotNeedLicense ~ SoftwareDontNeedLicense
        CountableObjects = 0x80,
        FixedSite = (1 << 15)
    }

    [Flags]
    public enum KeySearchState
    {
        Unknown = 0x01,
        UnknownInactive = 0x02,
        Corrupt = 0x04,
        CorruptInactive = 0x08,
        UnreservedActive = 0x10,
        UnreservedInactive = 0x20,
        ReservedActive = 0x40,
        ReservedInactive = 0x80,
        /// <summary>
        /// All sets the eight low bits, 0xFF, which is sent as "FF".
        /// </summary>
        All = Unknown | UnknownInactive | Corrupt | CorruptInactive | UnreservedActive | UnreservedInactive | ReservedActive | ReservedInactive
    }
}
