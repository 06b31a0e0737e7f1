using System.Collections.Generic;


namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// Provides enumerator and access for the elements in a directory.
    /// </summary>
    /// <typeparam name="T">The type of the elements in the directory.</typeparam>
    /// <example>
    /// <b>Remarks:</b> In addition to the <see cref="IEnumerable{DirectoryElement}"/> member this provides additional access for elements.<br/>
    /// <b>Importing:</b> No further work required, referenced automatically by &lt;Import assembly="Siemens.Automation.Archiving" namespace="Siemens.Automation.Archiving"/&gt;<br/>
    /// <b>Exporting:</b> If a namespace reference is missing add one via &lt;Export file="FileName.cs" namespace = "Siemens.Automation.Archiving"/&gt;
    /// </example>
    internal interface IDirectoryElementExtendedEnumerable<T> : IEnumerable<T> where T : IDirectoryElement
    {
        /// <summary>
        /// Gets the element with the specified name.
        /// </summary>
        /// <param name="name">The file or subdirectory name. The matching is case sensitive.</param>
        /// <returns>The element with the given name</returns>
        /// <exception cref="KeyNotFoundException">Could not find an element with the specified name.</exception>
        T this[string name] { get; }

        /// <summary>
        /// Determines whether an element with the specified name exists.
        /// </summary>
        /// <param name="name">The element's name to check for. The matching is case sensitive.</param>
        /// <returns><b>true</b> if an element with that name exists in the directory; otherwise, <b>false</b>.</returns>
        bool Contains(string name);

        /// <summary>
        /// Attempts to get an archive element with the specified name.
        /// </summary>
        /// <param name="name">The file or subdirectory name. The matching is case sensitive.</param>
        /// <param name="archiveItem">When this method returns, contains the element with the specified name if found; otherwise, <b>null</b>.</param>
        /// <returns>true if an element with the specified name is found; otherwise, false.</returns>
        bool TryGet(string name, out T archiveItem);

        /// <summary>
        /// Selects all elements that match a specified pattern.
        /// </summary>
        /// <param name="pattern">The search pattern. Supported wildcards: '*' (any character), '?' (any single character)</param>
        /// <returns>An IEnumerable containing all elements matching the search pattern.</returns>
        /// <remarks>
        /// This method uses the same approximate matching algorithm as Directory.GetFiles
        /// (<see href="http://msdn2.microsoft.com/en-us/library/wz42302f(VS.80).aspx">Link on MSDN</see>).
        /// The result is built on the first invocation of this method and is cached.
        /// </remarks>
        IEnumerable<T> Select(string pattern);
    }
}
