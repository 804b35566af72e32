namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// The ModuleTypeKey of each list of descriptives.
    /// </summary>
    public static class GlobalDescriptives
    {
        public const string Correspondencia = "Correspondencia";

        public const string TipoRelacion = "TipoRelacion";
    }
}
