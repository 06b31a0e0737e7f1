namespace Siemens.Automation.Diagnostics
{
	/// <summary>
	/// This interface is used to write items and their data. Used by <see cref="ISend"/> and <see cref="IPlugInRegistration"/>.
	/// </summary>
	public interface IReportWriter
	{
		/// <summary>
		/// Creates a new named item. All following calls to <see cref="IItemWriter"/> write their information to the created item.
		/// </summary>
		/// <param name="name">The name of the new item.</param>
		/// <returns>The instance of the <see cref="IItemWriter"/> interface.</returns>
		IItemWriter CreateItem(string name);
	}
}
