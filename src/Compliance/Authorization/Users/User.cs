using Abp.Domain.Entities;

namespace Peltafen.Compliance.Authorization.Users
{
    /// <summary>
    /// A user of the platform.
    /// </summary>
    public class User : Entity<long>
    {
        public string Name { get; set; }

        public string FullName { get; set; }
    }
}
