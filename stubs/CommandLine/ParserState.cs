// Stand-in for the command-line parser library's old (1.9-style) API, written from this code base's callers.
// The errors of a parse, as seen through a [ParserState] property.
using System.Collections.Generic;

namespace CommandLine
{
    public interface IParserState
    {
        IList<ParsingError> Errors { get; }
    }

    /// <summary>Names the option an error is about.</summary>
    public sealed class BadOptionInfo
    {
        public BadOptionInfo() { }

        public BadOptionInfo(char? shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char? ShortName { get; internal set; }

        public string LongName { get; internal set; }
    }

    /// <summary>One parse error; an error with none of the Violates flags is an unknown option.</summary>
    public sealed class ParsingError
    {
        public ParsingError()
        {
            BadOption = new BadOptionInfo();
        }

        public ParsingError(char? shortName, string longName, bool format)
        {
            BadOption = new BadOptionInfo(shortName, longName);
            ViolatesFormat = format;
        }

        public BadOptionInfo BadOption { get; private set; }

        public bool ViolatesRequired { get; set; }

        public bool ViolatesFormat { get; set; }

        public bool ViolatesMutualExclusiveness { get; set; }
    }

    /// <summary>What the parser puts into a [ParserState] property that is still null.</summary>
    internal sealed class ParserStateData : IParserState
    {
        public IList<ParsingError> Errors { get; } = new List<ParsingError>();
    }
}
