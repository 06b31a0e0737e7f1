using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.Utilities.ApplicationConfiguration
{
    /// <summary>
    /// Decides which files of a configured directory are used. The rules of one directory form a
    /// chain: a file is used when this rule or any rule after it (the child rule) matches it.
    /// </summary>
    internal abstract class RuleBase
    {
        private readonly RuleBase m_ChildRule;

        protected RuleBase(RuleBase childRule)
        {
            m_ChildRule = childRule;
        }

        /// <summary>
        /// The directory whose files GetFiles lists; set by the directory that owns the rule.
        /// </summary>
        internal ConfigDirectory Directory { get; set; }

        internal bool Use(string relativeFilePath)
        {
            return IsMatch(relativeFilePath) || (m_ChildRule != null && m_ChildRule.Use(relativeFilePath));
        }

        internal abstract bool IsMatch(string relativeFilePath);

        internal virtual void Validate()
        {
            m_ChildRule?.Validate();
        }

        /// <summary>
        /// The used files of the owning directory within a folder, relative to the directory root.
        /// </summary>
        internal IEnumerable<string> GetFiles(string relativeFolderPath, string pattern, GetFilesOptions options)
        {
            return Directory.GetAllFiles(relativeFolderPath, pattern, options).Where(Use);
        }
    }

    /// <summary>
    /// The rule of a directory that names no products, editions or packages: every file is used.
    /// </summary>
    internal sealed class AllFilesRule : RuleBase
    {
        internal AllFilesRule()
            : base(null)
        {
        }

        internal override bool IsMatch(string relativeFilePath)
        {
            return true;
        }
    }
}
