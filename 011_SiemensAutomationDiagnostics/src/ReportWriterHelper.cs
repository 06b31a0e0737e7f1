using System.Collections;

namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// This class provides helper operations that are related to IReportWriter interface.
	/// </summary>
	public class ReportWriterHelper
	{
		#region Members
		private IReportWriter m_ReportWriter;
		private Hashtable m_ItemWriterList;
		#endregion
		
		#region c'tor
		/// <summary>
		/// Constructor of the ReportWriterHelper.
		/// </summary>
		/// <param name="reportWriter">A writer that implements IReportWriter interface.</param>
		public ReportWriterHelper(IReportWriter reportWriter)
		{
			m_ReportWriter = reportWriter;
			m_ItemWriterList = new Hashtable();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Adds a name - value pair to an item.
		/// </summary>
		/// <param name="itemName">Item name.</param>
		/// <param name="itemProperty">Property name.</param>
		/// <param name="itemValue">Property value.</param>
		public void AddProperty(string itemName, string itemProperty, string itemValue)
		{
			IItemWriter iWriter = null;

			if (m_ItemWriterList != null)
			{
				// A writer is created once per item name and reused, so several properties of one
				// item go to the same item writer.
				if (!m_ItemWriterList.ContainsKey(itemName))
				{
					// An item name is stored even if CreateItem returns null, so later properties
					// for that name are skipped.
					iWriter = m_ReportWriter.CreateItem(itemName);
					// A null itemName throws here, because Hashtable does not accept null keys.
					m_ItemWriterList.Add(itemName, iWriter);
				}
				else
				{
					iWriter = (IItemWriter) m_ItemWriterList[itemName];
				}

				if (iWriter != null)
				{
					iWriter.CreateProperty(itemProperty, itemValue);
				}
			}
		}


		#endregion
	}
}
