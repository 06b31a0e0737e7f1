// Stand-in for the command-line parser library's old (1.9-style) API, written from this code base's callers.
// The attributes that mark option properties, verb properties, help methods and the parser-state property.
using System;

namespace CommandLine
{
    /// <summary>Common data of every option-like attribute placed on a property.</summary>
    public abstract class BaseOptionAttribute : Attribute
    {
        protected BaseOptionAttribute(char? shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char? ShortName { get; private set; }

        public string LongName { get; private set; }

        public bool Required { get; set; }

        /// <summary>Assigned when the option is absent from the command line (null: leave the property alone).</summary>
        public object DefaultValue { get; set; }

        public string HelpText { get; set; }

        /// <summary>Options sharing a set name may not be given together (checked when ParserSettings.MutuallyExclusive).</summary>
        public string MutuallyExclusiveSet { get; set; }

        /// <summary>Placeholder shown after the option name in the help text.</summary>
        public string MetaValue { get; set; }
    }

    /// <summary>A single value or a bool switch: -s value, -svalue, --long value, --long=value.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class OptionAttribute : BaseOptionAttribute
    {
        public OptionAttribute() : base(null, null) { }

        public OptionAttribute(char shortName) : base(shortName, null) { }

        public OptionAttribute(string longName) : base(null, longName) { }

        public OptionAttribute(char shortName, string longName) : base(shortName, longName) { }
    }

    /// <summary>One value split on Separator into a list (IList&lt;T&gt;, List&lt;T&gt; or T[]).</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class OptionListAttribute : OptionAttribute
    {
        public OptionListAttribute() { }

        public OptionListAttribute(char shortName) : base(shortName) { }

        public OptionListAttribute(string longName) : base(longName) { }

        public OptionListAttribute(char shortName, string longName) : base(shortName, longName) { }

        public char Separator { get; set; } = ':';
    }

    /// <summary>All values following the option (up to the next option) collected into an array.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class OptionArrayAttribute : OptionAttribute
    {
        public OptionArrayAttribute() { }

        public OptionArrayAttribute(char shortName) : base(shortName) { }

        public OptionArrayAttribute(string longName) : base(longName) { }

        public OptionArrayAttribute(char shortName, string longName) : base(shortName, longName) { }
    }

    /// <summary>Marks a property whose type holds the options of the verb named by the first argument.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class VerbOptionAttribute : BaseOptionAttribute
    {
        public VerbOptionAttribute(string longName) : base(null, longName)
        {
            if (string.IsNullOrEmpty(longName))
            {
                throw new ArgumentException("A verb needs a name.", nameof(longName));
            }
        }
    }

    /// <summary>Marks a method <c>string GetUsage()</c> that returns the help text of a plain options object.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class HelpOptionAttribute : Attribute
    {
        public HelpOptionAttribute() : this("help") { }

        public HelpOptionAttribute(string longName)
        {
            LongName = longName;
        }

        public HelpOptionAttribute(char shortName, string longName) : this(longName)
        {
            ShortName = shortName;
        }

        public char? ShortName { get; private set; }

        public string LongName { get; private set; }

        public string HelpText { get; set; } = "Display this help screen.";
    }

    /// <summary>Marks a method <c>string GetUsage(string verb)</c> that returns the help text of a verbs object.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class HelpVerbOptionAttribute : Attribute
    {
        public HelpVerbOptionAttribute() : this("help") { }

        public HelpVerbOptionAttribute(string longName)
        {
            LongName = longName;
        }

        public string LongName { get; private set; }

        public string HelpText { get; set; } = "Display more information on a specific command.";
    }

    /// <summary>Marks an IParserState property that receives the errors of the last parse.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ParserStateAttribute : Attribute
    {
    }
}
