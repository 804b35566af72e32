using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// How the opening of an account, an operation or a person is configured: the alert and matrix
    /// configurations it uses and, per company, its parameters (kept as JSON).
    /// </summary>
    [EntityTypeConfiguration(typeof(SosAperturacionOperacionCuentaPersonConfigTypeConfiguration))]
    public class SosAperturacionOperacionCuentaPersonConfig : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string AperturaAlertConfigKeyIdentifier { get; set; }

        public string AperturaAlertObjectIdentifier { get; set; }

        public string AperturaMatrixConfigKeyIdentifier { get; set; }

        public List<SosAperturacionEmpresaConfig> CompanyCongigs { get; set; } = new List<SosAperturacionEmpresaConfig>();
    }

    /// <summary>
    /// The parameters of one company (Empresaid) for the opening of persons, operations and others.
    /// </summary>
    public class SosAperturacionEmpresaConfig
    {
        public int Empresaid { get; set; }

        [NotMapped]
        public Empresa Empresa { get; set; }

        [NotMapped]
        public string CompanyId { get; set; }

        public List<SosAperturacionConfigParameter> ListPersonConfigParameters { get; set; } = new List<SosAperturacionConfigParameter>();

        public List<SosAperturacionConfigParameter> ListOperacionConfigParameters { get; set; } = new List<SosAperturacionConfigParameter>();

        public List<SosAperturacionConfigParameter> ListOtherConfigParameters { get; set; } = new List<SosAperturacionConfigParameter>();
    }

    /// <summary>
    /// A parameter: its name and the code of its base type.
    /// </summary>
    public class SosAperturacionConfigParameter
    {
        public string Name { get; set; }

        public string CodigoTipoBase { get; set; }
    }

    public class SosAperturacionOperacionCuentaPersonConfigTypeConfiguration : IEntityTypeConfiguration<SosAperturacionOperacionCuentaPersonConfig>
    {
        public void Configure(EntityTypeBuilder<SosAperturacionOperacionCuentaPersonConfig> builder)
        {
            builder.ComplexCollection(x => x.CompanyCongigs, c =>
            {
                c.ToJson();
                c.ComplexCollection(e => e.ListPersonConfigParameters);
                c.ComplexCollection(e => e.ListOperacionConfigParameters);
                c.ComplexCollection(e => e.ListOtherConfigParameters);
            });
        }
    }
}
