using System;
using System.Reflection;

namespace Core.Utility
{
    // The game's texts: a source text (or an "@Key") goes through the translation table that
    // LocalizationManager fills from Localization/String@<lang>; untranslated texts stay as they are.
    public static class Nls
    {
        public static TranslationTable DefaultTranslationTable = new TranslationTable();

        public static string Str(string text)
        {
            var table = DefaultTranslationTable;
            return table != null ? table.Str(text) : text;
        }

        // An enum value is keyed "@Type.Name" by the first name declared for it (ToString may give an
        // alias); untranslated it shows that name.
        public static string Str(Enum value)
        {
            if (value == null)
                return string.Empty;
            var name = GetName(value);
            var table = DefaultTranslationTable;
            string text;
            if (table != null && table.Table.TryGetValue(TranslationTable.GetKeyHash("@" + value.GetType().Name + "." + name), out text) && text != null)
                return text;
            return name;
        }

        // An enum value shown in a list of one kind ("Item", "Guild", ...): keyed "@Prefix.Name", else as Str(value).
        public static string Str(Enum value, string prefix)
        {
            if (value == null || string.IsNullOrEmpty(prefix))
                return Str(value);
            var table = DefaultTranslationTable;
            string text;
            if (table != null && table.Table.TryGetValue(TranslationTable.GetKeyHash("@" + prefix + "." + GetName(value)), out text) && text != null)
                return text;
            return Str(value);
        }

        static string GetName(Enum value)
        {
            foreach (var field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (value.Equals(field.GetValue(null)))
                    return field.Name;
            }
            return value.ToString();
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(Str(format), args);
        }
    }

    // The callers' shorter spellings of Nls.Str and Nls.Format.
    public static class NlsExtensions
    {
        public static string Str(this string text)
        {
            return global::Core.Utility.Nls.Str(text);
        }

        public static string Str(this Enum value)
        {
            return global::Core.Utility.Nls.Str(value);
        }

        public static string Str(this Enum value, string prefix)
        {
            return global::Core.Utility.Nls.Str(value, prefix);
        }

        public static string Nls(this string text)
        {
            return global::Core.Utility.Nls.Str(text);
        }

        public static string Ls(this string text)
        {
            return global::Core.Utility.Nls.Str(text);
        }

        public static string Localize(this string text)
        {
            return global::Core.Utility.Nls.Str(text);
        }

        public static string Localize(this Enum value)
        {
            return global::Core.Utility.Nls.Str(value);
        }

        public static string FormatEx(this string format, params object[] args)
        {
            return global::Core.Utility.Nls.Format(format, args);
        }
    }
}
