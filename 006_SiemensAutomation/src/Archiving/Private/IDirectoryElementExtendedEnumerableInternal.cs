/*
 * Extends the element lookup contract with adding an element and an emptiness check.
 */
namespace Siemens.Automation.Archiving.Private
{
    internal interface IDirectoryElementExtendedEnumerableInternal<T> : IDirectoryElementExtendedEnumerable<T> where T : IDirectoryElement
    {
        void Add(T directoryElement);

        bool IsEmpty { get; }
    }
}
