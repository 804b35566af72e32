/*
 * Data shapes for an account's person links. SosCuentaPersonDto is the listed row, filled by
 * AutoMapper from the SosCuentaPerson entity. SosCuentaPersonEditInput carries every editable
 * field of a link, with the account and the person nested as DTOs. SosCuentaPersonEditDto wraps
 * that input with company pairs, and SosCuentaPersonListInput asks for one account's links a page
 * at a time.
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Peltafen.Compliance.People;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// A link as listed; PersonFullName and PersonNumber come from the link's Person.
    /// </summary>
    [AutoMapFrom(typeof(SosCuentaPerson))]
    public class SosCuentaPersonDto : EntityDto<long>
    {
        public long SosCuentaId { get; set; }

        public long PersonId { get; set; }

        /// <summary>
        /// AutoMapper flattening fills PersonFullName from Person.FullName and PersonNumber from
        /// Person.Number, so a link whose Person is null gives null here. The entity's auto-include
        /// loads Person with every link query.
        /// </summary>
        public string PersonFullName { get; set; }

        public string PersonNumber { get; set; }

        /// <summary>
        /// IsOwner and IsAdicional are non-nullable on both sides and are copied by name, as are
        /// the nullable flags below.
        /// </summary>
        public bool IsOwner { get; set; }

        public bool IsAdicional { get; set; }

        public bool? Rucci { get; set; }

        public bool? SigueCriteriosReporte { get; set; }

        public bool? EnvioMail { get; set; }

        public bool? EnvioCarta { get; set; }

        public bool? EnvioSms { get; set; }

        public bool? ObligatorioPago { get; set; }

        public string Relation { get; set; }

        public bool? EsUsuario { get; set; }
    }

    public class SosCuentaPersonEditInput
    {
        /// <summary>
        /// The Id is nullable, unlike the long Id that EntityDto gives the listed link.
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// The account and person travel as nested DTOs instead of as SosCuentaId and PersonId,
        /// which this input does not have.
        /// </summary>
        public SosCuentaDto SosCuenta { get; set; }

        public PersonDto2 Person { get; set; }

        /// <summary>
        /// The fields from here on mirror SosCuentaPerson's own under the same names and types,
        /// leaving out TenantId and IsDeleted.
        /// </summary>
        public bool IsOwner { get; set; }

        public bool IsAdicional { get; set; }

        public decimal? PorcentajePropiedad { get; set; }

        public long RelationTypeKey { get; set; }

        public string EstadoRelcac { get; set; }

        public bool? Rucci { get; set; }

        public long? RelationSinceKey { get; set; }

        public string Relationship { get; set; }

        public bool? SolicitaFirma { get; set; }

        public int? Importancia { get; set; }

        public bool? EsUsuario { get; set; }

        public bool IsSuplente { get; set; }

        public string Cargo { get; set; }

        public string Tratamiento { get; set; }

        public bool? SigueCriteriosReporte { get; set; }

        public bool? EnvioMail { get; set; }

        public bool? EnvioCarta { get; set; }

        public bool? EnvioSms { get; set; }

        public string CuentaRelacionada { get; set; }

        public bool? ObligatorioPago { get; set; }

        public string MotivoRaro { get; set; }

        public string Profesion { get; set; }

        public string Observacion { get; set; }

        public bool? Inactiva { get; set; }

        public string InactivaReason { get; set; }

        public string InactivaUser { get; set; }

        public DateTime? InactivaTimestamp { get; set; }

        public bool? Bloqueada { get; set; }

        public string BloqueadaReason { get; set; }

        public string BloqueadaUser { get; set; }

        public DateTime? BloqueadaTimestamp { get; set; }

        public bool? AprobarDudosas { get; set; }

        public bool? AprobarEfectivo { get; set; }

        public bool? AprobarTransferencias { get; set; }

        public bool? AprobarTransfInternacional { get; set; }

        public bool? AprobarOperNacion { get; set; }

        public bool? AprobarOperCambiarias { get; set; }

        public bool? AprobarCobranzInt { get; set; }

        public bool? AprobarTransfInterna { get; set; }

        public decimal? MontoMaxOperacion { get; set; }

        public decimal? MontoMaxDia { get; set; }

        public decimal? TotalEfectivoDia { get; set; }

        public decimal? TotalChequesDia { get; set; }

        public decimal? TotalPagosDia { get; set; }

        public int? PeriodCacValYear { get; set; }

        public decimal? PeriodCacVal { get; set; }
    }

    public class SosCuentaPersonEditDto
    {
        /// <summary>
        /// Pairs the edited link with an array of company key and value strings.
        /// </summary>
        public SosCuentaPersonEditInput SosCuentaPerson { get; set; }

        public KeyValuePair<string, string>[] Empresas { get; set; }
    }

    /// <summary>
    /// PagedResultRequestDto supplies SkipCount and MaxResultCount for the page.
    /// </summary>
    public class SosCuentaPersonListInput : PagedResultRequestDto
    {
        /// <summary>
        /// Non-nullable, so a request that omits it carries 0.
        /// </summary>
        public long SosCuentaId { get; set; }

        public string Filter { get; set; }
    }
}
