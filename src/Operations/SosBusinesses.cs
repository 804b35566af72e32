namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// The businesses whose operations the module keeps; each has its operations service.
    /// </summary>
    public enum SosBusinesses
    {
        Cambio,
        Alyc,
        Banking,
        CONCESIONARIOS,
        CVA,
        Psp,
        Sgr
    }
}
