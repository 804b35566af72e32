/*
 * Imports captured account data. It takes an account with its holder and an optional beneficiary,
 * makes sure the account and the people exist, and then stores each person's link to the account.
 * A new account number means the holder is upserted and the account is inserted. A known number
 * reuses the stored account id, and the holder is found by tax number or else created. The holder
 * link is always written; the beneficiary link only when a beneficiary is given.
 */
using Abp.Dependency;
using Abp.MultiTenancy;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.People;

namespace Peltafen.Compliance.SosModule.Universal
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public partial class SosCuentaCaptureOnlyDataServices: DataServices, ITransientDependency
    {
        public override void Upsert(int? tenantId, long? userId, IDataModel model, string executionId, string data)
        {
            // The model must be a CuentaDataModel; otherwise the cast throws
            // InvalidCastException.
            var cuentaDataModel = (CuentaDataModel)model;
            // tenantId.Value throws when no tenant is passed, so this import needs a tenant.
            var cuenta = MapToCuenta(cuentaDataModel, tenantId.Value);
            var personModel = cuentaDataModel.Persona;
            var person = MapToPerson(personModel);

            int personId;

            // Account existence is decided by number alone, so a new number is what triggers the
            // insert branch.
            if (!CuentaExists(cuenta.Numero, tenantId))
            {
                personId = (int)ComplianceSosApplicationModule.PersonIntegracionService.UpsertPersona(
                    person, tenantId.Value, true, userId: userId, descriptivos: this.Descripciones);

                // InsertAndGetId gives the new account its key, which the links below need.
                cuenta.Id = ComplianceSosApplicationModule.SosCuentaRepository.InsertAndGetId(cuenta);
            }
            else
            {
                // First is used because CuentaExists has just confirmed that a row with this
                // number is present.
                var existingCuenta = ComplianceSosApplicationModule.SosCuentaRepository.First(c => c.Numero == cuenta.Numero);
                cuenta.Id = existingCuenta.Id;

                // The holder is matched by comparing the stored Number with the incoming IdTax.
                var existingPerson = ComplianceSosApplicationModule.PersonRepository.FirstOrDefault(p => p.Number == person.IdTax);

                if (existingPerson is null)
                {
                    // A holder with no match is upserted here with only the person and tenant
                    // passed, unlike the insert branch above, which also passes the flag, user and
                    // descriptions.
                    personId = (int)ComplianceSosApplicationModule.PersonIntegracionService.UpsertPersona(
                        person, tenantId.Value);
                }
                else
                {
                    person.Id = existingPerson.Id;
                    personId = (int)existingPerson.Id;
                }
            }
            // The holder link is built with "Owner" and 1M, and the beneficiary link below with
            // "Beneficiario" and 0M, each tied to the account id and the resolved person id.
            var ownerModel = this.GetSosCuentaPerson("Owner", 1M, personModel, cuenta.Id, personId);
            Upsert(tenantId, userId, ownerModel);
            // Without a beneficiary, the holder link is the last thing written.
            if (cuentaDataModel.Beneficiario == null)
            {
                return;
            }

            // The beneficiary link names the person of Beneficiario, stored as a person the way
            // the holder is.
            PersonDataModel beneficiarioPersonModel = cuentaDataModel.Beneficiario;
            var beneficiarioId = (int)ComplianceSosApplicationModule.PersonIntegracionService.UpsertPersona(
                MapToPerson(beneficiarioPersonModel), tenantId.Value, true, userId: userId, descriptivos: this.Descripciones);
            SosCuentaPersonDataModel beneficiarioModel = this.GetSosCuentaPerson("Beneficiario", 0M, beneficiarioPersonModel, cuenta.Id, beneficiarioId);
            Upsert(tenantId, userId, beneficiarioModel);
        }
    }
}
