/*
 * Looks up localised strings by key in the embedded Strings resource through one shared
 * ResourceManager, for the current UI culture; the enum overload uses the member's name as key,
 * and the formatted variant fills placeholders using the current culture.
 */
using System.Globalization;
using System.Resources;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// The program's localised strings, read from the embedded resource Strings.resx.
    /// </summary>
    public static class ResourceKey
    {
        private static readonly ResourceManager resources =
            new ResourceManager("BelneLia.BatchPlus.Operations.Configuration.Strings", typeof(ResourceKey).Assembly);

        public static string GetString(string key)
        {
            return resources.GetString(key);
        }

        public static string GetString(ErrorReporter.ErrorReporter.eResourceIDString key)
        {
            // For example, eResourceIDString.Database looks up the key "Database".
            return GetString(key.ToString());
        }

        public static string GetFormattedString(string key, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetString(key), args);
        }
    }
}
