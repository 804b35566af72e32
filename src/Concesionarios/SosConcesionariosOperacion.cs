/*
 * Holds a dealership operation as a SosOperacion row with its capture record, invoice and payment
 * amounts and state. ModelToTable copies the person, domain, state, invoice and receipt numbers
 * into the inherited super fields, so those values must be set before it runs.
 */
using System.ComponentModel.DataAnnotations;
using Peltafen.Compliance.SosModule.Operations;
using System;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    public class SosConcesionariosOperacion : SosOperacion
    {
        /// <summary>
        /// The row version of the transaction, set by the database.
        /// </summary>
        [Timestamp]
        public byte[] TransaccionTs { get; set; }

        public long? UserId { get; set; }
        public string ExecutionId { get; set; }
        /// <summary>
        /// The type of the model the operation was captured with; ProcessInfo is that model and
        /// OrigenData the row as it came.
        /// </summary>
        public string Model { get; set; }
        public string ProcessInfo { get; set; }
        public string OrigenData { get; set; }
        public string DynamicProperties { get; set; }
        /// <summary>
        /// The state id, which ModelToTable also writes into Field2Id; EnProceso is 1.
        /// </summary>
        public int EstadoId { get; set; }
        public DateTime? EstadoFecha { get; set; }
        /// <summary>
        /// ModelToTable copies this into Field1Id and Dominio into Field1Value.
        /// </summary>
        public long? PersonIntervinienteId { get; set; }
        public string Dominio { get; set; }
        public DateTime? FechaFactura { get; set; }
        /// <summary>
        /// ModelToTable sends NumeroFactura to Field2Value and NumeroRecibo to Field3Value.
        /// </summary>
        public string NumeroFactura { get; set; }
        public string NumeroRecibo { get; set; }
        /// <summary>
        /// The amounts are nullable, so an amount that is not given stays null rather than zero.
        /// </summary>
        public decimal? MontoFactura { get; set; }
        public decimal? MontoCheque { get; set; }
        public decimal? MontoDeposito { get; set; }
        public decimal? MontoEfectivo { get; set; }
        public decimal? MontoFinanciado { get; set; }
        public decimal? MontoTomaUsado { get; set; }
        public decimal? MontoTransferencia { get; set; }
        public string Comentarios { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public long? LastModifierUserId { get; set; }
        public bool HasBeenImported { get; set; }
        public bool HasBeenCaptured { get; set; }
        public bool HasBeenUpdated { get; set; }
        public bool HasBeenDeleted { get; set; }
    }
}
