/*
 * Describes a product whose files come from the embedded configuration keyed 'Product-' plus its
 * name.
 */
namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
   internal sealed class ProductDescriptor : RecursiveDescriptorBase
   {
      internal ProductDescriptor(string productName, RuleBase childRule)
      : base("Product", productName, childRule)
      {
      }
   }
}
