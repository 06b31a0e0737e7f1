namespace Siemens.Automation.Diagnostics
{
    #region IItemWriter

    /// <summary>
    /// This interface is used by the collector to generate items.
    /// It defines the structure of a subitem in the collected data.
    /// </summary>
    public interface IItemWriter
    {
        /// <summary>
        /// Creates a subitem with the given name
        /// as a child of the current item 
        /// </summary>
        /// <param name="name">Name of the item to be created; can't be null</param>
        /// <returns> The created item; in case of a name conflict the already existing item is returned.
        /// In this case no properties of the already existing item are overwritten</returns>
        IItemWriter CreateSubItem(string name);

        /// <summary>
        /// Creates a property with the given name and value for the current item
        /// </summary>
        /// <param name="name">Name of the property to be created; can't be null; in case of a name conflict the already existing property is overwritten</param>
        /// <param name="value">Value of the property to be created.</param>
        void CreateProperty(string name, string value);

        /// <summary>
        /// Creates a property with the given name and value for the current item,
        /// marked with a compare hint
        /// </summary>
        /// <param name="name">Name of the property to be created; can't be null; in case of a name conflict the already existing property is overwritten</param>
        /// <param name="value">Value of the property to be created.</param>
        void CreatePropertyWithCompareHint(string name, string value);
    }
    #endregion // IItemWriter
}
