namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// A country of the tenant (a descriptive); Codigo is its ISO code.
    /// </summary>
    public class Pais : Descriptive
    {
        public string Codigo { get; set; }

        /// <summary>
        /// What a country option carries besides its name: its code.
        /// </summary>
        public string GetInformation() => Codigo;
    }

    /// <summary>
    /// A province of a country (PaisId).
    /// </summary>
    public class Provincia : Descriptive
    {
        public long? PaisId { get; set; }
    }
}
