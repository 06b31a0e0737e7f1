// Stand-in for the command-line parser library's old (1.9-style) API, written from this code base's callers.
// Help text built from the option and verb attributes, plus the heading and copyright lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLine.Text
{
    /// <summary>Called by AutoBuild when the options object carries parse errors.</summary>
    public delegate void HandleParsingErrorsDelegate(HelpText current);

    public class HelpText
    {
        private readonly List<string> preOptionsLines = new List<string>();
        private readonly List<string> postOptionsLines = new List<string>();
        private readonly List<KeyValuePair<string, string>> optionRows = new List<KeyValuePair<string, string>>();

        public HelpText() { }

        public HelpText(string heading)
        {
            Heading = heading;
        }

        public HelpText(string heading, string copyright) : this(heading)
        {
            Copyright = copyright;
        }

        public string Heading { get; set; }

        public string Copyright { get; set; }

        /// <summary>Writes options as -s, --long; verbs are always written bare.</summary>
        public bool AddDashesToOption { get; set; } = true;

        public bool AdditionalNewLineAfterOption { get; set; }

        public int MaximumDisplayWidth { get; set; } = 80;

        /// <summary>Heading and copyright of the entry assembly; one row per option, or per verb for a verbs object; parse errors first.</summary>
        public static HelpText AutoBuild(object options) =>
            AutoBuild(options, current => DefaultParsingErrorsHandler(options, current), Reflect.Slots(options.GetType()).Any(s => s.IsVerb));

        public static HelpText AutoBuild(object options, HandleParsingErrorsDelegate onError, bool verbsIndex = false)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var help = new HelpText(HeadingInfo.Default, CopyrightInfo.Default) { AdditionalNewLineAfterOption = true, AddDashesToOption = !verbsIndex };
            if (onError != null && Reflect.ErrorsOf(options).Count > 0)
            {
                onError(help);
            }

            // Only the option rows follow the error lines here. The library's AutoBuild also adds
            // the entry assembly's AssemblyLicense and AssemblyUsage lines before the options,
            // which this stub never does.
            help.AddOptions(options);
            return help;
        }

        /// <summary>Help for one verb's options, or the verbs list when verb is null or not a verb of options.</summary>
        public static HelpText AutoBuild(object options, string verb)
        {
            var slot = Reflect.Verb(options.GetType(), verb, StringComparison.OrdinalIgnoreCase);
            if (slot == null)
            {
                return AutoBuild(options);
            }

            var target = Reflect.VerbInstance(options, slot);
            return AutoBuild(target, current => DefaultParsingErrorsHandler(target, current));
        }

        public static void DefaultParsingErrorsHandler(object options, HelpText current)
        {
            string errors = current.RenderParsingErrorsText(options, 2);
            if (errors.Length > 0)
            {
                current.AddPreOptionsLine(Environment.NewLine + "ERROR(S):");
                current.AddPreOptionsLine(errors);
            }
        }

        public static implicit operator string(HelpText help) => help?.ToString();

        public void AddPreOptionsLine(string value) => preOptionsLines.Add(value);

        public void AddPostOptionsLine(string value) => postOptionsLines.Add(value);

        public void AddOptions(object options) => AddOptions(options, "Required.");

        /// <summary>Adds a row per option or verb of options, then rows for its help option or help verb.</summary>
        public void AddOptions(object options, string requiredWord)
        {
            var type = options.GetType();
            foreach (var slot in Reflect.Slots(type))
            {
                var option = slot.Attribute;
                string name = slot.IsVerb || !AddDashesToOption ? option.LongName ?? option.ShortName.ToString() : slot.Describe(", ");
                string text = (option.Required ? requiredWord + " " : string.Empty) + option.HelpText
                    + (option.DefaultValue != null ? " (Default: " + option.DefaultValue + ")" : string.Empty);
                optionRows.Add(new KeyValuePair<string, string>(name + (option.MetaValue != null ? " " + option.MetaValue : string.Empty), text));
            }

            HelpVerbOptionAttribute helpVerb;
            if (Reflect.Method(type, out helpVerb) != null)
            {
                optionRows.Add(new KeyValuePair<string, string>(helpVerb.LongName, helpVerb.HelpText));
            }

            HelpOptionAttribute help;
            if (Reflect.Method(type, out help) != null)
            {
                string name = string.Join(", ", new[] { help.ShortName.HasValue ? "-" + help.ShortName : null, help.LongName != null ? "--" + help.LongName : null }.Where(n => n != null));
                optionRows.Add(new KeyValuePair<string, string>(AddDashesToOption ? name : help.LongName, help.HelpText));
            }
        }

        /// <summary>One line per error of the last parse of options: "-s/--server option is required." and the like.</summary>
        public string RenderParsingErrorsText(object options, int indent)
        {
            return string.Join(Environment.NewLine, Reflect.ErrorsOf(options).Select(error =>
            {
                var bad = error.BadOption;
                string name = string.Join("/", new[] { bad.ShortName.HasValue ? "-" + bad.ShortName : null, bad.LongName != null ? "--" + bad.LongName : null }.Where(n => n != null));
                string problem = error.ViolatesRequired ? "is required"
                    : error.ViolatesFormat ? "is defined with a bad format"
                    : error.ViolatesMutualExclusiveness ? "violates mutual exclusiveness"
                    : "is unknown";
                return new string(' ', indent) + name + " option " + problem + ".";
            }));
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Action<string> line = text => builder.Append(text).Append(Environment.NewLine);
            if (!string.IsNullOrEmpty(Heading))
            {
                line(Heading);
            }

            if (!string.IsNullOrEmpty(Copyright))
            {
                line(Copyright);
            }

            preOptionsLines.ForEach(line);
            if (optionRows.Count > 0)
            {
                line(string.Empty);
                int column = optionRows.Max(r => r.Key.Length) + 6;
                foreach (var row in optionRows)
                {
                    var texts = Wrap(row.Value ?? string.Empty, Math.Max(20, MaximumDisplayWidth - column));
                    line(("  " + row.Key).PadRight(column) + texts[0]);
                    texts.Skip(1).ToList().ForEach(text => line(new string(' ', column) + text));
                    if (AdditionalNewLineAfterOption)
                    {
                        line(string.Empty);
                    }
                }
            }

            postOptionsLines.ForEach(line);
            return builder.ToString();
        }

        /// <summary>Splits on line breaks (dropping source indentation) and word-wraps to width.</summary>
        private static List<string> Wrap(string text, int width)
        {
            var lines = new List<string>();
            foreach (var paragraph in text.Replace("\r", string.Empty).Split('\n').Select(p => p.Trim()))
            {
                if (paragraph.Length <= width)
                {
                    lines.Add(paragraph);
                    continue;
                }

                var current = new StringBuilder();
                foreach (var word in paragraph.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (current.Length > 0 && current.Length + 1 + word.Length > width)
                    {
                        lines.Add(current.ToString());
                        current.Clear();
                    }

                    current.Append(current.Length > 0 ? " " : string.Empty).Append(word);
                }

                lines.Add(current.ToString());
            }

            return lines;
        }
    }

    /// <summary>"Program version" heading line.</summary>
    public class HeadingInfo
    {
        private readonly string text;

        public HeadingInfo(string programName, string version = null)
        {
            text = string.IsNullOrEmpty(version) ? programName : programName + " " + version;
        }

        /// <summary>Title (or name) and version of the entry assembly.</summary>
        public static HeadingInfo Default
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly();
                var title = (AssemblyTitleAttribute)assembly?.GetCustomAttributes(typeof(AssemblyTitleAttribute), false).FirstOrDefault();
                return new HeadingInfo(!string.IsNullOrEmpty(title?.Title) ? title.Title : assembly?.GetName().Name ?? string.Empty, assembly?.GetName().Version?.ToString());
            }
        }

        public static implicit operator string(HeadingInfo info) => info?.ToString();

        public override string ToString() => text;
    }

    /// <summary>"Copyright (C) year author" line.</summary>
    public class CopyrightInfo
    {
        private readonly string text;

        public CopyrightInfo(string author, int year)
        {
            text = string.Format("Copyright (C) {0} {1}", year, author);
        }

        private CopyrightInfo(string text)
        {
            this.text = text;
        }

        /// <summary>The AssemblyCopyright of the entry assembly, or an empty line.</summary>
        public static CopyrightInfo Default
        {
            get
            {
                // Without an AssemblyCopyright attribute this stub returns an empty line. The
                // library's Default instead builds the line from AssemblyCompany and the current
                // year, and throws InvalidOperationException when neither attribute is present.
                var copyright = (AssemblyCopyrightAttribute)Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false).FirstOrDefault();
                return new CopyrightInfo(copyright?.Copyright ?? string.Empty);
            }
        }

        public static implicit operator string(CopyrightInfo info) => info?.ToString();

        public override string ToString() => text;
    }
}
