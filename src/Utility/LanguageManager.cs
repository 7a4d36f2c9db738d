using System;
using System.Globalization;

namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// Converts between the program's internal text form of numbers (invariant culture, as the
    /// embedded data files store them) and values.
    /// </summary>
    public class LanguageManager
    {
        private static LanguageManager languageManager;

        private LanguageManager()
        {
        }

        /// <summary>
        /// The one language manager of the process. culture is the user's language (null for the
        /// current culture); the internal conversions do not depend on it.
        /// </summary>
        public static LanguageManager GetLanguageManagerSingleton(CultureInfo culture)
        {
            if (languageManager == null)
            {
                languageManager = new LanguageManager();
            }
            return languageManager;
        }

        /// <summary>
        /// The number in internal form, or null for empty or unreadable text.
        /// </summary>
        public ulong? ConvertInternalToULong(string text)
        {
            ulong value;
            if (text != null && ulong.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        public long? ConvertInternalToLong(string text)
        {
            long value;
            if (text != null && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        public double? ConvertInternalToDouble(string text)
        {
            double value;
            if (text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }
    }
}
