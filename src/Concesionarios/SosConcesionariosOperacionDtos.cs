/*
 * Defines the data shapes for Concesionarios operations: a DTO built from an operation, a list row
 * type with its base query, and the list input and paged output types. The DTO constructor copies
 * nothing beyond what the SosOperacionDto constructor does, so the properties declared here are
 * filled only by the base or by callers.
 */
using System;
using System.Linq;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    /// <summary>
    /// Adds transaction, state, invoice, amount and business-rule fields to the shared operation
    /// DTO.
    /// </summary>
    public class SosConcesionariosOperacionDto : SosOperacionDto
    {
        public SosConcesionariosOperacionDto(SosConcesionariosOperacion operacion) : base(operacion)
        {
        }

        /// <summary>
        /// Row version bytes of the operation, carried along with the DTO.
        /// </summary>
        public byte[] TransaccionTs { get; set; }

        public long? UserId { get; set; }
        public string ExecutionId { get; set; }
        public string Model { get; set; }
        public string ProcessInfo { get; set; }
        public string OrigenData { get; set; }
        public string DynamicProperties { get; set; }
        public bool EsManual { get; set; }
        public int Expansion { get; set; }
        public string ExpansionFromId { get; set; }
        public string ExpansionConfig { get; set; }
        public int? SucursalTransaccionId { get; set; }
        public int EstadoId { get; set; }
        public DateTime? EstadoFecha { get; set; }
        public long? PersonIntervinienteId { get; set; }
        public string Dominio { get; set; }
        public DateTime? FechaFactura { get; set; }
        public string NumeroFactura { get; set; }
        public string NumeroRecibo { get; set; }
        public decimal? MontoFactura { get; set; }
        public decimal? MontoCheque { get; set; }
        public decimal? MontoDeposito { get; set; }
        public decimal? MontoEfectivo { get; set; }
        public decimal? MontoFinanciado { get; set; }
        public decimal? MontoTomaUsado { get; set; }
        public decimal? MontoTransferencia { get; set; }
        public string Comentarios { get; set; }
        public string BusinessRulesIdentfier { get; set; }
        public bool SkipBusinessRules0 { get; set; }
        public bool BusinessRules0 { get; set; }
        public bool BusinessRules1 { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public long? LastModifierUserId { get; set; }
        public bool HasBeenImported { get; set; }
        public bool HasBeenCaptured { get; set; }
        public bool HasBeenUpdated { get; set; }
        public bool HasBeenDeleted { get; set; }
    }

    /// <summary>
    /// List row type for Concesionarios operations; its rows come from the shared
    /// SosOperacionListView.Query over the SosConcesionariosOperacion set.
    /// </summary>
    public class SosConcesionariosOperacionListView : SosOperacionListView
    {
        /// <summary>
        /// The tenant's operations whose number, person or type holds the filter text; what the
        /// user may see is VisibilitySettingsEnforcerFilter's.
        /// </summary>
        public static IQueryable<SosConcesionariosOperacionListView> BaseQuery(ComplianceDbContext cntx, int tenantId, string filter, bool onlyOwnTransactions, long userId) =>
            Query<SosConcesionariosOperacionListView, SosConcesionariosOperacion>(cntx, cntx.SosConcesionariosOperacion, tenantId, filter);
    }

    /// <summary>
    /// Adds nothing to SosOperacionTextListInput; it only gives the Concesionarios list its own
    /// input type.
    /// </summary>
    public class SosConcesionariosOperacionListInput : SosOperacionTextListInput
    {
    }

    /// <summary>
    /// Paged output whose items are SosConcesionariosOperacionListView rows.
    /// </summary>
    public class SosConcesionariosOperacionListOutput : SosOperacionPageOutput<SosConcesionariosOperacionListView>
    {
    }
}
