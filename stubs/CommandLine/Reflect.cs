// Stand-in for the command-line parser library's old (1.9-style) API, written from this code base's callers.
// Reflection over options objects and text-to-value conversion, shared by Parser and HelpText.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CommandLine
{
    /// <summary>An attributed property of an options object.</summary>
    internal sealed class OptionSlot
    {
        public OptionSlot(PropertyInfo property, BaseOptionAttribute attribute)
        {
            Property = property;
            Attribute = attribute;
        }

        public PropertyInfo Property { get; }

        public BaseOptionAttribute Attribute { get; }

        public bool IsVerb => Attribute is VerbOptionAttribute;

        public bool IsSwitch => Property.PropertyType == typeof(bool);

        public string Describe(string separator) =>
            string.Join(separator, new[]
            {
                Attribute.ShortName.HasValue ? "-" + Attribute.ShortName.Value : null,
                Attribute.LongName != null ? "--" + Attribute.LongName : null,
            }.Where(n => n != null));
    }

    internal static class Reflect
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

        /// <summary>Errors of the last parse for objects without a [ParserState] property.</summary>
        private static readonly ConditionalWeakTable<object, List<ParsingError>> LastErrors = new ConditionalWeakTable<object, List<ParsingError>>();

        public static List<OptionSlot> Slots(Type type) =>
            type.GetProperties(Members)
                .Select(p => new OptionSlot(p, (BaseOptionAttribute)Attribute.GetCustomAttribute(p, typeof(BaseOptionAttribute), true)))
                .Where(s => s.Attribute != null)
                .ToList();

        public static OptionSlot Verb(Type type, string name, StringComparison comparison) =>
            name == null ? null : Slots(type).FirstOrDefault(s => s.IsVerb && string.Equals(s.Attribute.LongName, name, comparison));

        public static MethodInfo Method<TAttribute>(Type type, out TAttribute attribute) where TAttribute : Attribute
        {
            foreach (var method in type.GetMethods(Members))
            {
                attribute = (TAttribute)Attribute.GetCustomAttribute(method, typeof(TAttribute), true);
                if (attribute != null)
                {
                    return method;
                }
            }

            attribute = null;
            return null;
        }

        public static object VerbInstance(object options, OptionSlot verb) =>
            verb.Property.GetValue(options, null) ?? Activator.CreateInstance(verb.Property.PropertyType, true);

        public static void RecordErrors(object options, List<ParsingError> errors)
        {
            var stateProperty = options.GetType().GetProperties(Members).FirstOrDefault(p => p.IsDefined(typeof(ParserStateAttribute), true));
            if (stateProperty != null)
            {
                var state = (IParserState)stateProperty.GetValue(options, null);
                if (state == null)
                {
                    state = new ParserStateData();
                    stateProperty.SetValue(options, state, null);
                }

                state.Errors.Clear();
                errors.ForEach(state.Errors.Add);
            }

            LastErrors.Remove(options);
            LastErrors.Add(options, errors);
        }

        public static IList<ParsingError> ErrorsOf(object options)
        {
            var stateProperty = options.GetType().GetProperties(Members).FirstOrDefault(p => p.IsDefined(typeof(ParserStateAttribute), true));
            var state = (IParserState)stateProperty?.GetValue(options, null);
            List<ParsingError> recorded;
            return state?.Errors ?? (LastErrors.TryGetValue(options, out recorded) ? recorded : new List<ParsingError>());
        }

        /// <summary>Converts one text to string, bool, enums (any case, defined names only), Uri, numbers, or their nullable forms.</summary>
        public static bool TryConvert(string text, Type type, CultureInfo culture, out object value)
        {
            value = null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string) || target == typeof(object))
                {
                    value = text;
                }
                else if (target == typeof(bool))
                {
                    bool flag;
                    if (!bool.TryParse(text, out flag))
                    {
                        return false;
                    }

                    value = flag;
                }
                else if (target.IsEnum)
                {
                    value = Enum.Parse(target, text.Trim(), true);
                    if (!Enum.IsDefined(target, value) && !target.IsDefined(typeof(FlagsAttribute), false))
                    {
                        return false;
                    }
                }
                else if (target == typeof(Uri))
                {
                    value = new Uri(text, UriKind.RelativeOrAbsolute);
                }
                else
                {
                    value = Convert.ChangeType(text, target, culture);
                }

                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is InvalidCastException)
            {
                return false;
            }
        }

        /// <summary>Converts several texts into a T[] or a List&lt;T&gt;, whichever the property type accepts.</summary>
        public static bool TryConvertMany(IList<string> texts, Type type, CultureInfo culture, out object value)
        {
            value = null;
            var element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(string);
            var items = Array.CreateInstance(element, texts.Count);
            for (int i = 0; i < texts.Count; i++)
            {
                object item;
                if (!TryConvert(texts[i], element, culture, out item))
                {
                    return false;
                }

                items.SetValue(item, i);
            }

            value = type.IsArray ? items : Activator.CreateInstance(typeof(List<>).MakeGenericType(element), items);
            return true;
        }
    }
}
