/*
 * Turns a captured account row (CuentaDataModel) into entities and stores the links between the
 * account and its persons. MapToCuenta and MapToPerson copy the row's fields into new SosCuenta
 * and Person entities. CuentaExists asks whether the tenant already holds an account number.
 * GetSosCuentaPerson builds the link model that Upsert stores, and Upsert reuses the Id of a
 * stored link with the same account, person and relationship, so capturing the same account twice
 * keeps one link per person and role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Domain.Repositories;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People;

namespace Peltafen.Compliance.SosModule.Universal
{
    public partial class SosCuentaCaptureOnlyDataServices
    {
        public IRepository<SosCuentaPerson, long> SosCuentaPersonRepository { get; set; }

        public IRepository<IdentificationType, long> IdentificationTypeRepository { get; set; }

        public override Type ModelType => typeof(CuentaDataModel);

        /// <summary>
        /// Filled on the first read of Descripciones and kept for the life of this instance, so
        /// identification types added after that read are not seen through it.
        /// </summary>
        private List<Descriptive> _descripciones;

        /// <summary>
        /// The tenant's identification types, those a captured person may have.
        /// </summary>
        protected List<Descriptive> Descripciones => _descripciones ??= IdentificationTypeRepository.GetAllList().Cast<Descriptive>().ToList();

        private SosCuenta MapToCuenta(CuentaDataModel model, int tenantId) => new SosCuenta
        {
            TenantId = tenantId,
            Numero = model.Numero,
            TipoCuenta = model.TipoCuenta,
            Apertura = model.Apertura,
            Saldo = model.Saldo,
            Clasificacion = model.Clasificacion,
            EmpresaId = model.EmpresaId
        };

        private Person MapToPerson(PersonDataModel model) => new Person
        {
            FullName = model.FullName,
            IdTax = model.IdTax,
            IdentificationTypeId = model.IdentificationTypeId
        };

        /// <summary>
        /// The number must match exactly, and only accounts of the given tenant count.
        /// </summary>
        private bool CuentaExists(string numero, int? tenantId) =>
            ComplianceSosApplicationModule.SosCuentaRepository.GetAll().Any(c => c.TenantId == tenantId && c.Numero == numero);

        /// <summary>
        /// The link of the person to the account in the role, owning the share given.
        /// </summary>
        private SosCuentaPersonDataModel GetSosCuentaPerson(string relationship, decimal porcentaje, PersonDataModel person, long cuentaId, int personId) => new SosCuentaPersonDataModel
        {
            SosCuentaId = cuentaId,
            PersonId = personId,
            IsOwner = relationship == "Owner",
            PorcentajePropiedad = porcentaje,
            Relationship = relationship
        };

        /// <summary>
        /// Stores the link, over the one the person already has to the account in that role.
        /// </summary>
        private void Upsert(int? tenantId, long? userId, SosCuentaPersonDataModel model)
        {
            // With no match the Id becomes 0, and with several matches the first one's Id is
            // taken. For example, the second capture of CT-1 finds the Owner link of the first and
            // overwrites it instead of adding one.
            model.Id = SosCuentaPersonRepository.FirstOrDefault(l => l.SosCuentaId == model.SosCuentaId && l.PersonId == model.PersonId && l.Relationship == model.Relationship)?.Id ?? 0;
            base.Upsert(tenantId, userId, model, null, null);
        }
    }
}
