using Abp.Domain.Entities;

namespace Peltafen.Compliance.Configuration
{
    /// <summary>
    /// A setting's value for the application (no tenant, no user), a tenant or a user.
    /// </summary>
    public class Setting : Entity<long>
    {
        public int? TenantId { get; set; }

        public long? UserId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// A tenant's named block of parameters (e.g. "Mestral"), stored as its content.
    /// </summary>
    public class TenantParameter : Entity<long>
    {
        public int TenantId { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }
    }
}
