/*
 * Shapes account data for listing (SosCuentaDto), for editing (SosCuentaEditInput, which
 * SosCuentaEditDto wraps together with arrays of string pairs) and for paged, filtered list
 * requests (SosCuentaListInput).
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// EntityDto&lt;long&gt; supplies the long Id, so a listed account always carries one, unlike
    /// SosCuentaEditInput, whose Id may be null.
    /// </summary>
    public class SosCuentaDto : EntityDto<long>
    {
        public string Numero { get; set; }

        public string TipoCuenta { get; set; }

        public DateTime? Apertura { get; set; }

        public decimal? Saldo { get; set; }

        public string Clasificacion { get; set; }

        public bool Supressed { get; set; }
    }

    public class SosCuentaEditInput
    {
        public long? Id { get; set; }

        public string Numero { get; set; }

        public DateTime? Apertura { get; set; }

        public decimal? Saldo { get; set; }

        public string Clasificacion { get; set; }

        /// <summary>
        /// Supression is a string here, while the listing's Supressed is a bool.
        /// </summary>
        public string Supression { get; set; }

        public string TipoCuenta { get; set; }

        public long? Correspondencia { get; set; }

        public decimal? LimitePago { get; set; }

        public decimal? LimiteCredito { get; set; }

        public bool? Inactiva { get; set; }

        public string InactivaReason { get; set; }

        public string InactivaUser { get; set; }

        public DateTime? InactivaTimestamp { get; set; }

        public bool? Bloqueada { get; set; }

        public string BloqueadaReason { get; set; }

        public string BloqueadaUser { get; set; }

        public DateTime? BloqueadaTimestamp { get; set; }
    }

    public class SosCuentaEditDto
    {
        public SosCuentaEditInput SosCuenta { get; set; }

        public KeyValuePair<string, string>[] Correspondencias { get; set; }

        public KeyValuePair<string, string>[] Empresas { get; set; }

        public decimal LimitePago { get; set; }
    }

    /// <summary>
    /// PagedResultRequestDto adds ABP's SkipCount and MaxResultCount, and Filter is an optional
    /// extra string.
    /// </summary>
    public class SosCuentaListInput : PagedResultRequestDto
    {
        public string Filter { get; set; }
    }
}
