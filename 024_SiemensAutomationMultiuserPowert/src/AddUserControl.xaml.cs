/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Siemens.Automation.Multiuser.Powertools.GUI.View
{
    class AddUserControl
    {
    }
}
