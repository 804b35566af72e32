using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A type of operation of the tenant (a descriptive); Monto is its amount, if it has one.
    /// </summary>
    public class SosOperacionTipo : Descriptive
    {
        public string Alias { get; set; }

        public string Clase { get; set; }

        public string ClaseSub { get; set; }

        public decimal? Monto { get; set; }

        /// <summary>
        /// Whether it is offered on capture grids.
        /// </summary>
        public bool EsCaptura { get; set; }

        public bool IsEnabled { get; set; } = true;
    }
}
