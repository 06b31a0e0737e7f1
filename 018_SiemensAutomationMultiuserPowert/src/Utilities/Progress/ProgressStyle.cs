/*
 * The selectable kinds of console progress animation, including None.
 */
namespace Siemens.Automation.Multiuser.Powertools.Utilities.Progress
{
    internal enum ProgressStyle
    {
        None,
        Spin,
        Bar,
        Column,
    }
}
