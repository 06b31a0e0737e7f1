/*
 * Reports whether the access control feature set is on; IsEnabled unconditionally returns false,
 * so anything gated on it takes the disabled path.
 */
#region Used namespaces

using System;

#endregion Used namespaces

namespace Siemens.Automation.Portal.Server.Administration.ViewModel
{
    internal static class AccessControlFeatureSet
    {
        #region Methods

        internal static Boolean IsEnabled()
        {
            return false;
        }

        #endregion Methods
    }
}
