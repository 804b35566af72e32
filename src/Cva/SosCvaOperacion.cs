/*
 * Models a Cva operation: SosOperacion plus a row version set by the database and optional ids for
 * funds origin, channel, identification, province and vehicle type, with vehicle text fields.
 * ModalidadPagoId is the only required id.
 */
using System.ComponentModel.DataAnnotations;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Cva
{
    public class SosCvaOperacion : SosOperacion
    {
        /// <summary>
        /// The row version of the transaction, set by the database.
        /// </summary>
        [Timestamp]
        public byte[] TransaccionTs { get; set; }

        public long? OrigenFondosId { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is 0 rather than null.
        /// </summary>
        public long ModalidadPagoId { get; set; }
        public long? CanalOperacionId { get; set; }
        public long? IdentificacionConcesionarioId { get; set; }
        public long? ProvinciaConcesionarioId { get; set; }
        public long? VehiculoTipoId { get; set; }
        public string VehiculoModelo { get; set; }
        public string VehiculoVersion { get; set; }
        public string Comentarios { get; set; }
    }
}
