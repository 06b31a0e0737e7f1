namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    /// <summary>
    /// A rule that names a product, an edition or a package; it matches the files that belong to
    /// it.
    /// </summary>
    internal abstract class DescriptorBase : RuleBase
    {
        internal DescriptorBase(string name, RuleBase childRule)
            : base(childRule)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString()
        {
            return GetType().Name + "(Name=" + Name + ")";
        }
    }
}
