using System;
using System.Linq;
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// An operation as the services return it; a business's DTO adds its own columns.
    /// </summary>
    public abstract class SosOperacionDto : EntityDto<string>
    {
        protected SosOperacionDto()
        {
        }

        /// <summary>
        /// Takes every property of the operation that the DTO has by the same name.
        /// </summary>
        protected SosOperacionDto(SosOperacion operacion)
        {
            foreach (var property in GetType().GetProperties().Where(p => p.CanWrite))
            {
                var source = operacion.GetType().GetProperty(property.Name);
                if (source != null)
                {
                    property.SetValue(this, source.GetValue(operacion));
                }
            }
        }

        public string OperacionNro { get; set; }
        public long OperacionTipoId { get; set; }
        public DateTime FechaOperacion { get; set; }
        public DateTime FechaInformacion { get; set; }
        public long PersonId { get; set; }
        public long? CuentaId { get; set; }
        public long? ProductoId { get; set; }
        public long MonedaOperacionId { get; set; }
        public decimal MontoMonedaOperacion { get; set; }
        public decimal MontoMonedaLocal { get; set; }
        public double? Coeficiente { get; set; }
        public int EmpresaTransaccionId { get; set; }
        public string CreationApp { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
    }
}
