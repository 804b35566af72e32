namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// The businesses the SOS module serves.
    /// </summary>
    public enum SosBusinesses
    {
        Alyc,
        Banking,
        Cambio,
        CONCESIONARIOS,
        CVA,
        Psp,
        Sgr
    }
}
