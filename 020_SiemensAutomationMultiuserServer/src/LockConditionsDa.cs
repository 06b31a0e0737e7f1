/*
 * Flag set of lock conditions; Exclusive and UpToDate combine into the value 3.
 */
using System;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    [Flags]
    public enum LockConditionsDa
    {
        None = 0,
        Exclusive = 1,
        UpToDate = 2
    }
}
