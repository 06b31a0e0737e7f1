namespace Siemens.Automation.Features.Core
{
	/// <summary>
	///   Id of an installation with respect to location of assemblies.
	/// </summary>
	internal struct InstallationId
	{
		/// <summary>
		/// Holds the hash string unchanged. A default instance returns null from ToString.
		/// </summary>
		private readonly string m_Value;

		/// <summary>
		/// Initializes a new instance of the <see cref="InstallationId" /> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public InstallationId(string value)
		{
			m_Value = value;
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return m_Value;
		}
	}
}
