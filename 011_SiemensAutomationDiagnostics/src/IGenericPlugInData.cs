using System.Xml.XPath;

namespace Siemens.Automation.Diagnostics
{
    #region IGenericPlugInData

    /// <summary>
    /// This interface is provided for plug-ins inside the ADIAG COLLECT phase.
    /// It can be used to add generic data to the report which is not attached
    /// to any plug-in. The normal way is a plug-in collects generic user information.
    /// </summary>
    public interface IGenericPlugInData
    {
        /// <summary>
        /// Utility method to add interactive / static user information,
        /// </summary>
        /// <param name="genericData">XPathNavigator</param>
        void AddData(IXPathNavigable genericData);
    }

    #endregion // IGenericPlugInData
}
