// Stand-in for the command-line parser library's old (1.9-style) API, written from this code base's callers.
// The parser: fills an options object (or a verb's options object) from the arguments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CommandLine.Text;

namespace CommandLine
{
    public sealed class ParserSettings
    {
        public ParserSettings() : this(true, false, false, null) { }

        public ParserSettings(bool caseSensitive) : this(caseSensitive, false, false, null) { }

        public ParserSettings(TextWriter helpWriter) : this(true, false, false, helpWriter) { }

        public ParserSettings(bool caseSensitive, bool mutuallyExclusive, TextWriter helpWriter) : this(caseSensitive, mutuallyExclusive, false, helpWriter) { }

        public ParserSettings(bool caseSensitive, bool mutuallyExclusive, bool ignoreUnknownArguments, TextWriter helpWriter)
        {
            CaseSensitive = caseSensitive;
            MutuallyExclusive = mutuallyExclusive;
            IgnoreUnknownArguments = ignoreUnknownArguments;
            HelpWriter = helpWriter;
        }

        public bool CaseSensitive { get; set; }

        public bool MutuallyExclusive { get; set; }

        public bool IgnoreUnknownArguments { get; set; }

        /// <summary>Where help is written when it is asked for or parsing fails; null writes nothing.</summary>
        public TextWriter HelpWriter { get; set; }

        public CultureInfo ParsingCulture { get; set; } = CultureInfo.InvariantCulture;
    }

    public sealed class Parser
    {
        /// <summary>Exit code of ParseArgumentsStrict when parsing fails and no onFail action is given.</summary>
        public const int DefaultExitCodeFail = 1;

        private static readonly Lazy<Parser> DefaultParser = new Lazy<Parser>(() => new Parser(new ParserSettings(true, false, Console.Error)));

        public Parser() : this(new ParserSettings()) { }

        public Parser(ParserSettings settings)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public Parser(Action<ParserSettings> configuration) : this(new ParserSettings())
        {
            configuration?.Invoke(Settings);
        }

        /// <summary>Case-sensitive, help written to Console.Error.</summary>
        public static Parser Default => DefaultParser.Value;

        public ParserSettings Settings { get; }

        private StringComparison Comparison => Settings.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

        /// <summary>Parses into a plain options object; on failure or --help writes its [HelpOption] text (or an auto-built one).</summary>
        public bool ParseArguments(string[] args, object options)
        {
            Check(args, options);
            HelpOptionAttribute helpAttribute;
            var helpMethod = Reflect.Method(options.GetType(), out helpAttribute);
            bool helpAsked = helpMethod != null && args.Any(a => IsHelpToken(a, helpAttribute));
            if (!helpAsked && Parse(options, args))
            {
                return true;
            }

            WriteHelp(helpMethod != null ? (string)helpMethod.Invoke(options, null) : HelpText.AutoBuild(options));
            return false;
        }

        /// <summary>
        /// The first argument picks the [VerbOption] property; its options object is created if needed, filled from the
        /// remaining arguments and handed to onVerbCommand. "help [verb]", an unknown verb or a failure writes the
        /// [HelpVerbOption] text.
        /// </summary>
        public bool ParseArguments(string[] args, object options, Action<string, object> onVerbCommand)
        {
            Check(args, options);
            string name = args.FirstOrDefault();
            var verb = Reflect.Verb(options.GetType(), name, Comparison);
            if (verb == null)
            {
                HelpVerbOptionAttribute helpVerb;
                bool helpAsked = Reflect.Method(options.GetType(), out helpVerb) != null && string.Equals(name, helpVerb.LongName, Comparison);
                WriteVerbHelp(options, helpAsked && args.Length > 1 ? Reflect.Verb(options.GetType(), args[1], Comparison)?.Attribute.LongName : null);
                return false;
            }

            var instance = Reflect.VerbInstance(options, verb);
            verb.Property.SetValue(options, instance, null);
            var rest = args.Skip(1).ToArray();
            bool ownsHelpToken = Reflect.Slots(instance.GetType()).Any(s => s.Attribute.LongName == "help" || s.Attribute.ShortName == '?');
            if ((ownsHelpToken || !rest.Any(a => a == "--help" || a == "-?")) && Parse(instance, rest))
            {
                onVerbCommand?.Invoke(verb.Attribute.LongName, instance);
                return true;
            }

            WriteVerbHelp(options, verb.Attribute.LongName);
            return false;
        }

        /// <summary>Like ParseArguments, but a failure runs onFail, or else exits the process with DefaultExitCodeFail.</summary>
        public bool ParseArgumentsStrict(string[] args, object options, Action onFail = null) =>
            ParseArguments(args, options) || Fail(onFail);

        public bool ParseArgumentsStrict(string[] args, object options, Action<string, object> onVerbCommand, Action onFail = null) =>
            ParseArguments(args, options, onVerbCommand) || Fail(onFail);

        private static bool Fail(Action onFail)
        {
            if (onFail == null)
            {
                Environment.Exit(DefaultExitCodeFail);
            }

            onFail();
            return false;
        }

        private static void Check(string[] args, object options)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
        }

        private bool IsHelpToken(string token, HelpOptionAttribute help) =>
            (help.LongName != null && string.Equals(token, "--" + help.LongName, Comparison))
            || (help.ShortName.HasValue && string.Equals(token, "-" + help.ShortName.Value, Comparison));

        private void WriteVerbHelp(object options, string verb)
        {
            HelpVerbOptionAttribute attribute;
            var method = Reflect.Method(options.GetType(), out attribute);
            WriteHelp(method != null ? (string)method.Invoke(options, new object[] { verb }) : HelpText.AutoBuild(options, verb));
        }

        private void WriteHelp(string text)
        {
            if (Settings.HelpWriter != null && !string.IsNullOrEmpty(text))
            {
                Settings.HelpWriter.Write(text);
                Settings.HelpWriter.Flush();
            }
        }

        /// <summary>An option token starts with '-' and is not a negative number.</summary>
        private static bool IsOption(string token)
        {
            double number;
            return token.Length > 1 && token[0] == '-' && !double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private bool SameName(char? shortName, char c) =>
            shortName.HasValue && (Settings.CaseSensitive ? shortName.Value == c : char.ToLowerInvariant(shortName.Value) == char.ToLowerInvariant(c));

        /// <summary>Fills target's option properties from args; records and returns whether there were no errors.</summary>
        private bool Parse(object target, IList<string> args)
        {
            var slots = Reflect.Slots(target.GetType()).Where(s => !s.IsVerb).ToList();
            var errors = new List<ParsingError>();
            var given = new List<OptionSlot>();
            for (int i = 0; i < args.Count; i++)
            {
                string token = args[i];
                if (token == "--")
                {
                    break;
                }

                if (!IsOption(token))
                {
                    continue; // Stray values have no ValueList to go to and are ignored.
                }

                if (token.StartsWith("--", StringComparison.Ordinal))
                {
                    int equals = token.IndexOf('=');
                    string name = equals < 0 ? token.Substring(2) : token.Substring(2, equals - 2);
                    var slot = slots.FirstOrDefault(s => s.Attribute.LongName != null && string.Equals(s.Attribute.LongName, name, Comparison));
                    if (slot == null)
                    {
                        Unknown(errors, null, name);
                        continue;
                    }

                    Take(target, slot, equals < 0 ? null : token.Substring(equals + 1), args, ref i, errors, given);
                    continue;
                }

                for (int j = 1; j < token.Length; j++)
                {
                    var slot = slots.FirstOrDefault(s => SameName(s.Attribute.ShortName, token[j]));
                    if (slot == null)
                    {
                        Unknown(errors, token[j], null);
                        break;
                    }

                    if (slot.IsSwitch)
                    {
                        Take(target, slot, null, args, ref i, errors, given); // -abc: a group of switches
                        continue;
                    }

                    Take(target, slot, j + 1 < token.Length ? token.Substring(j + 1) : null, args, ref i, errors, given);
                    break;
                }
            }

            foreach (var slot in slots.Where(s => !given.Contains(s)))
            {
                if (slot.Attribute.Required)
                {
                    errors.Add(new ParsingError(slot.Attribute.ShortName, slot.Attribute.LongName, false) { ViolatesRequired = true });
                }
                else if (slot.Attribute.DefaultValue != null)
                {
                    ApplyDefault(target, slot, errors);
                }
            }

            if (Settings.MutuallyExclusive)
            {
                foreach (var slot in given.Distinct().Where(s => s.Attribute.MutuallyExclusiveSet != null)
                             .GroupBy(s => s.Attribute.MutuallyExclusiveSet).Where(g => g.Count() > 1).SelectMany(g => g))
                {
                    errors.Add(new ParsingError(slot.Attribute.ShortName, slot.Attribute.LongName, false) { ViolatesMutualExclusiveness = true });
                }
            }

            Reflect.RecordErrors(target, errors);
            return errors.Count == 0;
        }

        private void Unknown(List<ParsingError> errors, char? shortName, string longName)
        {
            if (!Settings.IgnoreUnknownArguments)
            {
                errors.Add(new ParsingError(shortName, longName, false));
            }
        }

        /// <summary>Reads the value of one option (inline text, the next argument, or all following values) and sets it.</summary>
        private void Take(object target, OptionSlot slot, string inline, IList<string> args, ref int i, List<ParsingError> errors, List<OptionSlot> given)
        {
            given.Add(slot);
            var type = slot.Property.PropertyType;
            var culture = Settings.ParsingCulture;
            object value = null;
            bool ok;
            if (slot.Attribute is OptionArrayAttribute)
            {
                var texts = new List<string>();
                if (inline != null)
                {
                    texts.Add(inline);
                }

                while (i + 1 < args.Count && !IsOption(args[i + 1]) && args[i + 1] != "--")
                {
                    texts.Add(args[++i]);
                }

                ok = texts.Count > 0 && Reflect.TryConvertMany(texts, type, culture, out value);
            }
            else if (type == typeof(bool) || type == typeof(bool?))
            {
                // A switch; a nullable bool may also take an explicit true/false as the next argument.
                bool flag;
                if (inline == null && type == typeof(bool?) && i + 1 < args.Count && bool.TryParse(args[i + 1], out flag))
                {
                    inline = args[++i];
                }

                ok = Reflect.TryConvert(inline ?? "true", type, culture, out value);
            }
            else
            {
                string text = inline ?? (i + 1 < args.Count && !IsOption(args[i + 1]) ? args[++i] : null);
                var list = slot.Attribute as OptionListAttribute;
                ok = text != null && (list != null
                    ? Reflect.TryConvertMany(text.Split(list.Separator), type, culture, out value)
                    : Reflect.TryConvert(text, type, culture, out value));
            }

            if (ok)
            {
                slot.Property.SetValue(target, value, null);
            }
            else
            {
                errors.Add(new ParsingError(slot.Attribute.ShortName, slot.Attribute.LongName, true));
            }
        }

        private void ApplyDefault(object target, OptionSlot slot, List<ParsingError> errors)
        {
            var type = slot.Property.PropertyType;
            object value = slot.Attribute.DefaultValue;
            if (!(Nullable.GetUnderlyingType(type) ?? type).IsInstanceOfType(value)
                && !Reflect.TryConvert(Convert.ToString(value, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture, out value))
            {
                errors.Add(new ParsingError(slot.Attribute.ShortName, slot.Attribute.LongName, true));
                return;
            }

            slot.Property.SetValue(target, value, null);
        }
    }
}
