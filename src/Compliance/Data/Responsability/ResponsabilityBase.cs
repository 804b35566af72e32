using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.Responsability
{
    /// <summary>
    /// A responsibility (report) of a tenant, tied to what its accessor kind names: with AccessorKindId
    /// 1, ProductId is the id of an accumulator configuration.
    /// </summary>
    public class ResponsabilityBase : Entity<long>
    {
        public int TenId { get; set; }

        public int AccessorKindId { get; set; }

        public long ProductId { get; set; }

        public string Nombre { get; set; }

        /// <summary>
        /// The base model responsibility this one was copied from.
        /// </summary>
        public string BaseModelResponsabilityBasisId { get; set; }
    }

    /// <summary>
    /// The reportability (workflow) a tenant's responsibilities follow.
    /// </summary>
    public class ResponsabilityReportability : Entity<long>
    {
        public int TenId { get; set; }

        public int ReportabilityId { get; set; }
    }
}
