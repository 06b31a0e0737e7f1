using Siemens.Automation.ComponentContracts;
using Siemens.Automation.FileIO.Private;

namespace Siemens.Automation.FileIO {
	/// <summary>
	/// Provides access to important, static file system locations.
	/// </summary>
	[PublicUse]
	public enum VirtualFileSystem {
		/// <summary>
		/// Read-only location where packages have been installed. Changes to this location cannot be persisted.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This location is at the same time mounted on <see cref="CurrentUser"/> (at relative path "<c>access\installation</c>").
		/// All package installations have an implicit dependency on a package in the installation location, so that
		/// the dependency is resolved when this virtual folder is created.
		/// </para>
		/// <para>
		/// Furthermore each individual package maps itself to a specific relative path in <see cref="CurrentUser"/>.
		/// </para>
		/// </remarks>
		Installation,

		/// <summary>
		/// Location where global software data is persisted.
		/// </summary>
		/// <remarks>
		/// This location corresponds to the C:\ProgramData\Siemens\Automation folder.
		/// </remarks>
		AllUsers,

		/// <summary>
		/// Location where user specific changes to software packages will be persisted.
		/// </summary>
		/// <remarks>
		/// This location corresponds to C:\Users\&lt;Name&gt;\AppData\Roaming\Siemens\Automation.
		/// </remarks>
		CurrentUser,

		/// <summary>
		/// Location where temporary files can be stored. This folder is volatile.
		/// </summary>
		Temp,
	}
}
