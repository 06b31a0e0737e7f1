namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// This interface has to be implemented for all plugins sending the diagnostic data to one or more desinations.
	/// Additionally to the basic interface <see cref="IPlugInRegistration"/> a method is provided to execute the send process.
	/// </summary>
	public interface ISend
	{
		/// <summary>
		/// This method is used by the diagnostic framework to initiate sending the reports.
		/// </summary>
		/// <param name="warnings">The warnings emitted during this request will be stored in
		/// the report using this object.</param>
		void SendData(IReportWriter warnings, IAttachmentReader attachments);
		/// <summary>
		/// Retrieving the amount of the maximum capacity for saving reports.
		/// </summary>
		int Capacity
			{
			// This is a count of reports, not a size in bytes. It is read separately from
			// SendData, so it may be queried before any data is sent. Zero or negative values have
			// no meaning defined here.
			get;
			}
	}
}
