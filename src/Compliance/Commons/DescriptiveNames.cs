namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// Parts of the Computer and Parentkey values of the descriptive tables.
    /// </summary>
    public static class DescritiveTableName
    {
        public const string PARAMETRO = "PARAMETRO";

        public const string DETALLE = "DETALLE";

        public const string PROCESO = "PROCESO";

        public const string Parameter = "Parameter";

        public const string Key = "Key";
    }

    /// <summary>
    /// Keys of the application's configurations.
    /// </summary>
    public static class AppAplicationSettings
    {
        public const string OperacionCuentaPersonKey = "OperacionCuentaPerson";

        /// <summary>
        /// Computer of the descriptives that detail an alert parameter.
        /// </summary>
        public const string DETALLEPARAMETROALERTA = "DETALLEPARAMETROALERTA";
    }
}
