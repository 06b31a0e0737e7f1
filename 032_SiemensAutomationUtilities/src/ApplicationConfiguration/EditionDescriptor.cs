/*
 * Describes an edition whose files come from the embedded configuration keyed 'Edition-' plus its
 * name.
 */
namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal class EditionDescriptor : RecursiveDescriptorBase
   {
      internal EditionDescriptor(string editionName, RuleBase childRule)
      : base("Edition", editionName, childRule)
      {
      }
   }
}
