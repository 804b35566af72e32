namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Names of the settings SosSettingProvider defines.
    /// </summary>
    public static class SosSettingNames
    {
        public const string AcumulaPersonasCuenta = "AcumulaPersonasCuenta";

        public const string FinDeSemanaP = "FinDeSemanaP";
    }
}
