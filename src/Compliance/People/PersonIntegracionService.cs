using System.Collections.Generic;
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// Brings captured persons into the tenant's persons.
    /// </summary>
    public class PersonIntegracionService : ITransientDependency
    {
        private readonly IRepository<Person, long> _personRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public PersonIntegracionService(IRepository<Person, long> personRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _personRepository = personRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// The id of the tenant's person with the person's number, stored when there is none (or
        /// updated, with actualizar). An identification type not among the descriptives given is
        /// not kept.
        /// </summary>
        public long UpsertPersona(Person person, int tenantId, bool actualizar = false, long? userId = null, IEnumerable<Descriptive> descriptivos = null)
        {
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                if (descriptivos != null && !descriptivos.Any(d => d.Id == person.IdentificationTypeId))
                    person.IdentificationTypeId = null;
                var existing = _personRepository.FirstOrDefault(p => p.Number == person.Number);
                if (existing != null && !actualizar)
                    return existing.Id;
                var stored = existing ?? new Person { TenantId = tenantId, Number = person.Number };
                stored.FullName = stored.DescriptiveName = person.FullName;
                stored.IdentificationTypeId = person.IdentificationTypeId;
                return _personRepository.InsertOrUpdateAndGetId(stored);
            }
        }
    }
}
