using System.ComponentModel.DataAnnotations;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    public class SosConcesionariosOperacion : SosOperacion
    {
        /// <summary>
        /// The row version of the transaction, set by the database.
        /// </summary>
        [Timestamp]
        public byte[] TransaccionTs { get; set; }
    }
}
