using Abp.Localization;

namespace Peltafen.Compliance.Resources
{
    /// <summary>
    /// Names of the platform's texts (localization source Compliance, Localization/Compliance.json)
    /// and of the lists they title.
    /// </summary>
    public static class Strings
    {
        public const string SourceName = "Compliance";

        public const string All = "All";

        public const string Default = "Default";

        public const string Operaciones = "Operaciones";

        public const string Identifications = "Identifications";

        public const string MostUniversalDataSetMissing = "MostUniversalDataSetMissing";

        /// <summary>
        /// The text of the name in the platform's source.
        /// </summary>
        public static string GetString(this ILocalizationManager localizationManager, string name) => localizationManager.GetString(SourceName, name);
    }
}
