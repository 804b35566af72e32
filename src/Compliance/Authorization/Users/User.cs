/*
 * Describes a platform user keyed by a long id, with an optional tenant, a user type and optional
 * links to a collaborator type and a person. Each link pairs a nullable id with its navigation
 * property.
 */
using Abp.Domain.Entities;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Collaborators;

namespace Peltafen.Compliance.Authorization.Users
{
    /// <summary>
    /// A user of the platform.
    /// </summary>
    public class User : Entity<long>
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public int? TenantId { get; set; }

        public string EmailAddress { get; set; }

        public UserType UserType { get; set; }

        /// <summary>
        /// Whether the collaborator is an account officer.
        /// </summary>
        public bool? DoesOfficerAccount { get; set; }

        public long? CollaboratorTypeId { get; set; }

        public CollaboratorType CollaboratorType { get; set; }

        public long? PersonId { get; set; }

        public Person Person { get; set; }
    }

    /// <summary>
    /// Standard is the default value of the enum, so a user whose type is never set counts as
    /// Standard.
    /// </summary>
    public enum UserType
    {
        Standard,
        CollaboratorOperator
    }
}
