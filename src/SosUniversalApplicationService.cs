/*
 * Serves tenant-side SOS accounts (SosCuenta) and the links between accounts and people
 * (SosCuentaPerson), covering reads, edits, soft and hard deletes, recovery, paged lists and alert
 * snapshot lookup. Nearly every method first scopes the current unit of work to the session tenant
 * with SetTenantId, then works through the injected repositories and calls SaveChanges before the
 * scope closes. The edit screens pair a Get...ForEdit method, which returns an empty input when
 * the id is 0 and otherwise a copy of the stored entity, with a CreateOrUpdate... method that
 * inserts when the input Id is null and otherwise overwrites every editable field. Paged lists
 * count the filtered query first, then page it by descending Id, so the total covers all matches
 * and not just the returned page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.UI;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Universal;
using Peltafen.Compliance.Utils;

namespace Peltafen.Compliance.SosModule
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [AbpAuthorize("Sos.Tenant")]
    public partial class SosUniversalApplicationService : SosApplicationServiceBase, ISosUniversalApplicationService
    {
        /// <summary>
        /// Repositories injected by the constructor; reads through them follow whatever tenant the
        /// current unit of work has been set to, which is why each public method opens a
        /// SetTenantId scope first.
        /// </summary>
        private readonly IRepository<Descriptive, long> _descriptiveRepository;
        private readonly IRepository<Person, long> _personReposiory;
        private readonly IRepository<SosCuenta, long> _sosCuentaRepository;
        private readonly IRepository<SosCuentaPerson, long> _sosCuentaPersonRepository;
        private readonly IRepository<Empresa> _empresaRepository;


        /// <summary>
        /// The dependency injection container supplies all five repositories; nothing else is set
        /// here, so the service keeps no per-call state between requests.
        /// </summary>
        public SosUniversalApplicationService(
            IRepository<Descriptive, long> descriptiveRepository,
            IRepository<Empresa> empresaRepository,
            IRepository<Person, long> personReposiory,
            IRepository<SosCuenta, long> sosCuentaRepository,
            IRepository<SosCuentaPerson, long> sosCuentaPersonRepository)
        {
            _descriptiveRepository = descriptiveRepository;
            _empresaRepository = empresaRepository;
            _personReposiory = personReposiory;
            _sosCuentaRepository = sosCuentaRepository;
            _sosCuentaPersonRepository = sosCuentaPersonRepository;
        }

        /// <summary>
        /// Builds one DTO per link between the given person and any account.
        /// </summary>
        [HttpGet]
        public async Task<Universal.SosCuentaPersonDto[]> GetCuentasForPerson(long personId)
        {
            // TenantId.Value throws InvalidOperationException when the session has no tenant, so a
            // call without a tenant fails before any query runs.
            var tenantId = this.AbpSession.TenantId.Value;
            using (UnitOfWorkManager.Current.SetTenantId(tenantId))
            {
                // Loads the person once by primary key; if no person has that id, person is null
                // and each link below is mapped with a null Person.
                var person = await this._personReposiory.FirstOrDefaultAsync(personId);
                // GetAllListAsync runs the query at once, so the loop below works on an in-memory
                // list.
                var sosCuentaPeople = await this._sosCuentaPersonRepository.GetAllListAsync(p => p.PersonId == personId);

                var result = new List<Universal.SosCuentaPersonDto>();
                foreach (var sosCuentaPerson in sosCuentaPeople)
                {
                    // Every link is given the same Person instance loaded above, so the mapper
                    // reads person data from it rather than from a separate load per link.
                    sosCuentaPerson.Person = person;
                    var resDto = ObjectMapper.Map<Universal.SosCuentaPersonDto>(sosCuentaPerson);
                    result.Add(resDto);
                }
                // With no links the result is an empty array, not null.
                return result.ToArray();
            }
        }


        /// <summary>
        /// Reads the stored snapshot for one alert by its AlertId.
        /// </summary>
        [HttpGet]
        public async Task<SosAlertSnapshot> GetAlertSnapshot(long alertId)
        {
            var tenantId = this.AbpSession.TenantId.Value;

            // Returns null when no snapshot row exists for the alert.
            var snapshotStore = await this._snapshotStoreRepository.FirstOrDefaultAsync(s => s.AlertId == alertId);
            if (snapshotStore is null)
            {
                return null;
            }


            // The Snapshot column holds JSON text, which Json.NET turns back into a
            // SosAlertSnapshot; malformed text makes this throw.
            return JsonConvert.DeserializeObject<SosAlertSnapshot>(snapshotStore.Snapshot);
        }

        /// <summary>
        /// Saves one account: inserts when input.Id is null, otherwise overwrites the stored row
        /// with that id.
        /// </summary>
        [HttpPost]
        public async Task CreateOrUpdateCuenta(SosCuentaEditInput input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                // The number check runs before either branch; for a new account input.Id is null,
                // so 0 is passed and every stored row counts as another row with the same number.
                var isDuplicateNumero = await this.ExistsCuentaNumero(input.Id ?? 0, this.AbpSession.TenantId.Value, input);

                // A clash stops the save before any row is written, and the Spanish message
                // reaches the user.
                if (isDuplicateNumero)
                {
                    throw new UserFriendlyException("El numero de cuenta ya existe en el sistema.");
                }

                // A null Id is the create case; any value, including 0, takes the update branch.
                if (input.Id is null)
                {
                    // Apertura is set from the server clock only here, so updates never change the
                    // opening date.
                    var newCuenta = new Universal.SosCuenta
                    {
                        Numero = input.Numero,
                        Apertura = DateTimeUtils.Now,
                        Saldo = input.Saldo,
                        Clasificacion = input.Clasificacion,
                        Suppression = input.Supression,
                        TipoCuenta = input.TipoCuenta,
                        Correspondencia = input.Correspondencia,
                        LimitePago = input.LimitePago,
                        Limite = input.LimiteCredito,
                        Inactiva = input.Inactiva,
                        InactivaReason = input.InactivaReason,
                        InactivaUser = input.InactivaUser,
                        InactivaTimestamp = input.InactivaTimestamp,
                        Bloqueada = input.Bloqueada,
                        BloqueadaReason = input.BloqueadaReason,
                        BloqueadaUser = input.BloqueadaUser,
                        BloqueadaTimestamp = input.BloqueadaTimestamp,
                        Supressed = input.Bloqueada == true || input.Inactiva == true
                    };

                    await _sosCuentaRepository.InsertAsync(newCuenta);
                    // SaveChanges writes the insert to the database inside the tenant scope,
                    // before the scope is disposed.
                    UnitOfWorkManager.Current.SaveChanges();
                }
                else
                {
                    // If no account has this id, existingCuenta is null and the first assignment
                    // below throws NullReferenceException.
                    var existingCuenta = await this._sosCuentaRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                    existingCuenta.Numero = input.Numero;
                    existingCuenta.Saldo = input.Saldo;
                    existingCuenta.Clasificacion = input.Clasificacion;
                    existingCuenta.Suppression = input.Supression;
                    existingCuenta.TipoCuenta = input.TipoCuenta;
                    existingCuenta.Correspondencia = input.Correspondencia;
                    existingCuenta.LimitePago = input.LimitePago;
                    existingCuenta.Limite = input.LimiteCredito;
                    existingCuenta.Inactiva = input.Inactiva;
                    existingCuenta.InactivaReason = input.InactivaReason;
                    existingCuenta.InactivaUser = input.InactivaUser;
                    existingCuenta.InactivaTimestamp = input.InactivaTimestamp;
                    existingCuenta.Bloqueada = input.Bloqueada;
                    existingCuenta.BloqueadaReason = input.BloqueadaReason;
                    existingCuenta.BloqueadaUser = input.BloqueadaUser;
                    existingCuenta.BloqueadaTimestamp = input.BloqueadaTimestamp;
                    // The same derivation as on insert, so Supressed stays in step with the two
                    // flags after every edit.
                    existingCuenta.Supressed = input.Bloqueada == true || input.Inactiva == true;

                    await _sosCuentaRepository.UpdateAsync(existingCuenta);
                    UnitOfWorkManager.Current.SaveChanges();
                }

            }
        }

        /// <summary>
        /// Soft-deletes an account by setting IsDeleted instead of removing the row, so
        /// RecoverCuenta can bring it back.
        /// </summary>
        [HttpPost]
        public async Task DeleteCuenta(EntityDto<long> input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                // An unknown id leaves cuenta null, and the next line then throws
                // NullReferenceException.
                var cuenta = await this._sosCuentaRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                cuenta.IsDeleted = true;
                await _sosCuentaRepository.UpdateAsync(cuenta);
                UnitOfWorkManager.Current.SaveChanges();
            }
        }

        /// <summary>
        /// Returns a short view of one account with only Id, Numero and TipoCuenta filled in.
        /// </summary>
        public async Task<SosCuentaDto> GetCuenta(long id)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                // No null check follows, so an unknown id throws when the DTO below reads
                // cuenta.Id.
                var cuenta = await this._sosCuentaRepository.FirstOrDefaultAsync(cp => cp.Id == id);
                var cuentaDto = new SosCuentaDto()
                {
                    Id = cuenta.Id,
                    Numero = cuenta.Numero,
                    TipoCuenta = cuenta.TipoCuenta
                };

                return cuentaDto;
            }
        }

        /// <summary>
        /// Gathers what the edit form needs: the account fields and the choice lists for
        /// correspondence and company.
        /// </summary>
        [HttpGet]
        public async Task<SosCuentaEditDto> GetCuentaForEdit(EntityDto<long> input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                SosCuentaEditInput dto;
                // An id of 0 means a new account, so the form starts from a default input and
                // nothing is loaded.
                if (input.Id == 0)
                {
                    dto = new SosCuentaEditInput();
                }
                else
                {
                    var sosCuenta = await this._sosCuentaRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                    if (sosCuenta == null)
                    {
                        throw new UserFriendlyException("La cuenta seleccionada no existe en el sistema.");
                    }
                    // The stored entity is copied into the edit input type, so the form shows its
                    // current values.
                    dto = sosCuenta.ShallowCloneTo<SosCuentaEditInput>();
                }

                // Correspondencias
                var correspondencias = await this._descriptiveRepository.GetAllListAsync(d => d.ModuleTypeKey == GlobalDescriptives.Correspondencia);
                // The predicate e => true loads every company visible under the tenant scope.
                var empresas = await this._empresaRepository.GetAllListAsync(e => true);

                var editDto = new SosCuentaEditDto()
                {
                    SosCuenta = dto,
                    Correspondencias = correspondencias.Select(c => new KeyValuePair<string, string>(c.Id.ToString(), c.Nombre)).ToArray(),
                    Empresas = empresas.Select(e => new KeyValuePair<string, string>(e.Id.ToString(), e.Nombre)).ToArray(),
                    LimitePago = dto.LimitePago ?? 0
                };

                return editDto;
            }
        }

        /// <summary>
        /// Returns one page of accounts whose Numero contains the filter, or all accounts when the
        /// filter is empty.
        /// </summary>
        [HttpPost]
        public async Task<PagedResultDto<SosCuentaDto>> GetCuentasForList(SosCuentaListInput input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                var tenantId = this.AbpSession.TenantId.Value;
                var query = this._sosCuentaRepository.GetAll()
                    .Where(lh => string.IsNullOrEmpty(input.Filter) ||
                            (lh.Numero.Contains(input.Filter))
                    );
                // Counting before Skip and Take makes totalCount cover all matches. With 45
                // matches, SkipCount 20 and MaxResultCount 10, the page holds the 21st to 30th
                // rows by descending Id and totalCount is 45.
                var count = await query.CountAsync();
                var result = await query.OrderByDescending(cp => cp.Id)
                    .Skip(input.SkipCount)
                    .Take(input.MaxResultCount)
                    .ToListAsync();


                // A fresh AutoMapper configuration with one map is built on every call, apart from
                // the shared ObjectMapper.
                var mapperConfig = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<SosCuenta, SosCuentaDto>();
                });
                var mapper = mapperConfig.CreateMapper();
                var dtos = mapper.Map<List<SosCuenta>, List<SosCuentaDto>>(result);
                return new PagedResultDto<SosCuentaDto>(
                    totalCount: count, items: dtos);
            }
        }

        /// <summary>
        /// Undoes DeleteCuenta for one account.
        /// </summary>
        [HttpPost]
        public async Task RecoverCuenta(EntityDto<long> input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete))
            {
                // An unknown id leaves cuenta null and the next line throws.
                var cuenta = await this._sosCuentaRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                cuenta.IsDeleted = false;
                await _sosCuentaRepository.UpdateAsync(cuenta);
                UnitOfWorkManager.Current.SaveChanges();
            }
        }

        /// <summary>
        /// Tells whether another account in the tenant already has the input's Numero.
        /// </summary>
        private async Task<bool> ExistsCuentaNumero(long id, int tenantId, SosCuentaEditInput input)
        {
            using var _ = UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId);
            // An empty or null Numero never counts as a duplicate, so such accounts can be saved
            // repeatedly. Otherwise any row with the same Numero and a different Id matches:
            // editing Id 5 with Numero "A1" while row 7 holds "A1" returns true.
            return !string.IsNullOrEmpty(input.Numero)
                && await this._sosCuentaRepository.FirstOrDefaultAsync(cp => cp.Id != id && cp.Numero == input.Numero) != null;
        }

        /// <summary>
        /// Saves one account-person link: inserts when input.Id is null, otherwise overwrites the
        /// link with that id.
        /// </summary>
        [HttpPost]
        public async Task CreateOrUpdateCuentaPerson(SosCuentaPersonEditInput input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                // input.SosCuenta and input.Person must both be set, since their Ids are read here
                // before anything else.
                var isDuplicate = await this.ExistsCuentaPerson(
                    input.SosCuenta.Id, input.Person.Id, this.AbpSession.TenantId.Value, input);

                // When the duplicate check reports a match, nothing is saved, and the message
                // names the account number and the person's id and full name.
                if (isDuplicate)
                {
                    throw new UserFriendlyException(
                        $"Existen resgistros similares de la cuenta {input.SosCuenta.Numero} y {input.Person.Id} - {input.Person.FullName}");
                }

                if (input.Id is null)
                {
                    // The new link takes its account and person ids from the nested objects in the
                    // input; the other fields are copied as given.
                    var newCuentaPerson = new Universal.SosCuentaPerson
                    {
                        SosCuentaId = input.SosCuenta.Id,
                        PersonId = input.Person.Id,
                        IsOwner = input.IsOwner,
                        IsAdicional = input.IsAdicional,
                        PorcentajePropiedad = input.PorcentajePropiedad,
                        RelationTypeKey = input.RelationTypeKey,
                        EstadoRelcac = input.EstadoRelcac,
                        Rucci = input.Rucci,
                        RelationSinceKey = input.RelationSinceKey,
                        Relationship = input.Relationship,
                        SolicitaFirma = input.SolicitaFirma,
                        Importancia = input.Importancia,
                        EsUsuario = input.EsUsuario,
                        IsSuplente = input.IsSuplente,
                        Cargo = input.Cargo,
                        Tratamiento = input.Tratamiento,
                        SigueCriteriosReporte = input.SigueCriteriosReporte,
                        EnvioMail = input.EnvioMail,
                        EnvioCarta = input.EnvioCarta,
                        EnvioSms = input.EnvioSms,
                        CuentaRelacionada = input.CuentaRelacionada,
                        ObligatorioPago = input.ObligatorioPago,
                        MotivoRaro = input.MotivoRaro,
                        Profesion = input.Profesion,
                        Observacion = input.Observacion,
                        InactivaTimestamp = input.InactivaTimestamp,
                        Inactiva = input.Inactiva,
                        BloqueadaReason = input.BloqueadaReason,
                        BloqueadaUser = input.BloqueadaUser,
                        BloqueadaTimestamp = input.BloqueadaTimestamp,
                        Bloqueada = input.Bloqueada,
                        InactivaReason = input.InactivaReason,
                        InactivaUser = input.InactivaUser,
                        AprobarDudosas = input.AprobarDudosas,
                        AprobarEfectivo = input.AprobarEfectivo,
                        AprobarTransferencias = input.AprobarTransferencias,
                        AprobarTransfInternacional = input.AprobarTransfInternacional,
                        AprobarOperNacion = input.AprobarOperNacion,
                        AprobarOperCambiarias = input.AprobarOperCambiarias,
                        AprobarCobranzInt = input.AprobarCobranzInt,
                        AprobarTransfInterna = input.AprobarTransfInterna,
                        MontoMaxOperacion = input.MontoMaxOperacion,
                        MontoMaxDia = input.MontoMaxDia,
                        TotalEfectivoDia = input.TotalEfectivoDia,
                        TotalChequesDia = input.TotalChequesDia,
                        TotalPagosDia = input.TotalPagosDia,
                        PeriodCacValYear = input.PeriodCacValYear,
                        PeriodCacVal = input.PeriodCacVal,
                    };

                    await this._sosCuentaPersonRepository.InsertAsync(newCuentaPerson);
                    UnitOfWorkManager.Current.SaveChanges();
                }
                else 
                {
                    // If no link has this id, existingCuentaPerson is null and the next assignment
                    // throws NullReferenceException.
                    var existingCuentaPerson = await this._sosCuentaPersonRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                    // Updating can move the link to a different account or person, since both ids
                    // are overwritten.
                    existingCuentaPerson.SosCuentaId = input.SosCuenta.Id;
                    existingCuentaPerson.PersonId = input.Person.Id;
                    existingCuentaPerson.IsOwner = input.IsOwner;
                    existingCuentaPerson.IsAdicional = input.IsAdicional;
                    existingCuentaPerson.PorcentajePropiedad = input.PorcentajePropiedad;
                    existingCuentaPerson.RelationTypeKey = input.RelationTypeKey;
                    existingCuentaPerson.EstadoRelcac = input.EstadoRelcac;
                    existingCuentaPerson.Rucci = input.Rucci;
                    existingCuentaPerson.RelationSinceKey = input.RelationSinceKey;
                    existingCuentaPerson.Relationship = input.Relationship;
                    existingCuentaPerson.SolicitaFirma = input.SolicitaFirma;
                    existingCuentaPerson.Importancia = input.Importancia;
                    existingCuentaPerson.EsUsuario = input.EsUsuario;
                    existingCuentaPerson.IsSuplente = input.IsSuplente;
                    existingCuentaPerson.Cargo = input.Cargo;
                    existingCuentaPerson.Tratamiento = input.Tratamiento;
                    existingCuentaPerson.SigueCriteriosReporte = input.SigueCriteriosReporte;
                    existingCuentaPerson.EnvioMail = input.EnvioMail;
                    existingCuentaPerson.EnvioCarta = input.EnvioCarta;
                    existingCuentaPerson.EnvioSms = input.EnvioSms;
                    existingCuentaPerson.CuentaRelacionada = input.CuentaRelacionada;
                    existingCuentaPerson.ObligatorioPago = input.ObligatorioPago;
                    existingCuentaPerson.MotivoRaro = input.MotivoRaro;
                    existingCuentaPerson.Profesion = input.Profesion;
                    existingCuentaPerson.Observacion = input.Observacion;
                    existingCuentaPerson.InactivaTimestamp = input.InactivaTimestamp;
                    existingCuentaPerson.Inactiva = input.Inactiva;
                    existingCuentaPerson.BloqueadaReason = input.BloqueadaReason;
                    existingCuentaPerson.BloqueadaUser = input.BloqueadaUser;
                    existingCuentaPerson.BloqueadaTimestamp = input.BloqueadaTimestamp;
                    existingCuentaPerson.Bloqueada = input.Bloqueada;
                    existingCuentaPerson.InactivaReason = input.InactivaReason;
                    existingCuentaPerson.InactivaUser = input.InactivaUser;
                    existingCuentaPerson.AprobarDudosas = input.AprobarDudosas;
                    existingCuentaPerson.AprobarEfectivo = input.AprobarEfectivo;
                    existingCuentaPerson.AprobarTransferencias = input.AprobarTransferencias;
                    existingCuentaPerson.AprobarTransfInternacional = input.AprobarTransfInternacional;
                    existingCuentaPerson.AprobarOperNacion = input.AprobarOperNacion;
                    existingCuentaPerson.AprobarOperCambiarias = input.AprobarOperCambiarias;
                    existingCuentaPerson.AprobarCobranzInt = input.AprobarCobranzInt;
                    existingCuentaPerson.AprobarTransfInterna = input.AprobarTransfInterna;
                    existingCuentaPerson.MontoMaxOperacion = input.MontoMaxOperacion;
                    existingCuentaPerson.MontoMaxDia = input.MontoMaxDia;
                    existingCuentaPerson.TotalEfectivoDia = input.TotalEfectivoDia;
                    existingCuentaPerson.TotalChequesDia = input.TotalChequesDia;
                    existingCuentaPerson.TotalPagosDia = input.TotalPagosDia;
                    existingCuentaPerson.PeriodCacValYear = input.PeriodCacValYear;
                    existingCuentaPerson.PeriodCacVal = input.PeriodCacVal;

                    await _sosCuentaPersonRepository.UpdateAsync(existingCuentaPerson);
                    UnitOfWorkManager.Current.SaveChanges();
                }

            }
        }

        /// <summary>
        /// Lists people who are not yet linked to the given account, for picking a new link.
        /// </summary>
        [HttpPost]
        public async Task<PagedResultDto<PersonDto2>> GetAvailablePersonsForCuenta(SosCuentaPersonListInput input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                // This stays a query and is not run here; it is nested in the person query below,
                // so the database evaluates the exclusion.
                var cuentaPersonPersonIdQuery = this._sosCuentaPersonRepository.GetAll()
                    .Where(cp => cp.SosCuentaId == input.SosCuentaId);

                var tenantId = this.AbpSession.TenantId.Value;
                var query = this._personReposiory.GetAll()
                    .Where(lh => ! cuentaPersonPersonIdQuery.Any(cp => cp.PersonId == lh.Id))
                    .Where(lh => string.IsNullOrEmpty(input.Filter) ||
                                 (lh.FullName.Contains(input.Filter)) || (lh.Number.Contains(input.Filter)));


                // The count is taken before paging, so totalCount is the number of all available
                // people that match.
                var count = await query.CountAsync();
                var result = await query.OrderByDescending(cp => cp.Id)
                    .Skip(input.SkipCount)
                    .Take(input.MaxResultCount)
                    .ToListAsync();


                var mapperConfig = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<Person, PersonDto2>();
                });
                var mapper = mapperConfig.CreateMapper();
                var dtos = mapper.Map<List<Person>, List<PersonDto2>>(result);

                return new PagedResultDto<PersonDto2>(
                    totalCount: count, items: dtos);
            }
        }

        /// <summary>
        /// Soft-deletes one link by setting IsDeleted; RecoverCuentaPerson reverses it and
        /// HardDeleteCuentaPerson removes the row.
        /// </summary>
        [HttpPost]
        public async Task DeleteCuentaPerson(EntityDto<long> input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                // An unknown id leaves cuentaPerson null and the next line throws.
                var cuentaPerson = await this._sosCuentaPersonRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                cuentaPerson.IsDeleted = true;
                await _sosCuentaPersonRepository.UpdateAsync(cuentaPerson);
                UnitOfWorkManager.Current.SaveChanges();
            }
        }

        /// <summary>
        /// Edit
        /// </summary>
        [HttpGet]
        public async Task<SosCuentaPersonEditDto> GetCuentaPersonForEdit(EntityDto<long> input)
        {
            // Works like GetCuentaForEdit: id 0 gives an empty input, and any other id must name
            // an existing link or a user-facing error is thrown.
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                SosCuentaPersonEditInput dto;
                if (input.Id == 0)
                {
                    dto = new SosCuentaPersonEditInput();
                }
                else
                {
                    var sosCuentaPerson = await this._sosCuentaPersonRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                    if (sosCuentaPerson == null)
                    {
                        throw new UserFriendlyException("La cuenta no existe en el sistema.");
                    }
                    dto = sosCuentaPerson.ShallowCloneTo<SosCuentaPersonEditInput>();
                }
                // Only the company list is attached here; no correspondence choices are loaded for
                // links.
                var empresas = await this._empresaRepository.GetAllListAsync(e => true);

                var editDto = new SosCuentaPersonEditDto()
                {
                    SosCuentaPerson = dto,
                    Empresas = empresas.Select(e => new KeyValuePair<string, string>(e.Id.ToString(), e.Nombre)).ToArray()
                };

                return editDto;
            }
        }

        /// <summary>
        /// Returns one page of an account's links, with the person's name and number and the
        /// relation name added to each row.
        /// </summary>
        [HttpPost]
        public async Task<PagedResultDto<SosCuentaPersonDto>> GetCuentaPersonForList(SosCuentaPersonListInput input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                var tenantId = this.AbpSession.TenantId.Value;
                var query = this._sosCuentaPersonRepository.GetAll()
                    .Where(cp => cp.SosCuentaId == input.SosCuentaId);

                // Without a filter the account's query is used unchanged.
                var filteredQuery = query;
                if (!string.IsNullOrEmpty(input.Filter))
                {
                    // The filter is applied to people, not to links: a link is kept when its
                    // PersonId is among the ids of people whose full name or number contains the
                    // filter text.
                    var personMatchingQuery = _personReposiory.GetAll()
                        .Where(p => p.FullName.Contains(input.Filter) || p.Number.Contains(input.Filter))
                        .Select(p => p.Id);

                    filteredQuery = query.Where(cp => personMatchingQuery.Contains(cp.PersonId));
                }

                // Counting the filtered query before paging keeps totalCount equal to all matching
                // links.
                var count = await filteredQuery.CountAsync();

                var result = await filteredQuery.OrderByDescending(cp => cp.Id)
                    .Skip(input.SkipCount)
                    .Take(input.MaxResultCount)
                    .ToListAsync();

                // One person lookup runs per link on the page, and the array keeps the page order,
                // so persons[i] belongs to result[i]; a missing person gives a null entry and
                // blank name and number below.
                var persons = result.Select(p => _personReposiory.FirstOrDefault(p.PersonId)).ToArray();
                // A link whose RelationTypeKey has no TipoRelacion descriptive is listed without
                // a relation.
                var relations = _descriptiveRepository.GetAll()
                    .Where(d => d.ModuleTypeKey == GlobalDescriptives.TipoRelacion)
                    .ToDictionary(p => p.Id, p => p.Nombre);

                var cuentaPersonDtos = new List<SosCuentaPersonDto>();

                for (int i = 0; i < result.Count; i++)
                {
                    var cuentaPerson = result[i];
                    var person = persons[i];
                    var relation = relations.GetValueOrDefault(cuentaPerson.RelationTypeKey);
                    var dto = new SosCuentaPersonDto()
                    {
                        Id = cuentaPerson.Id,
                        SosCuentaId = cuentaPerson.SosCuentaId,
                        PersonId = cuentaPerson.PersonId,
                        PersonFullName = person?.FullName,
                        PersonNumber = person?.Number,
                        IsOwner = cuentaPerson.IsOwner,
                        IsAdicional = cuentaPerson.IsAdicional,
                        Rucci = cuentaPerson.Rucci,
                        SigueCriteriosReporte = cuentaPerson.SigueCriteriosReporte,
                        EnvioMail = cuentaPerson.EnvioMail,
                        EnvioCarta = cuentaPerson.EnvioCarta,
                        EnvioSms = cuentaPerson.EnvioSms,
                        ObligatorioPago = cuentaPerson.ObligatorioPago,
                        Relation = relation,
                        EsUsuario = cuentaPerson.EsUsuario
                    };

                    cuentaPersonDtos.Add(dto);
                }

                // totalCount is the count taken before paging, while the items are only this page.
                return new PagedResultDto<SosCuentaPersonDto>(count, cuentaPersonDtos);
            }
        }

        /// <summary>
        /// Removes the link row for good, unlike DeleteCuentaPerson, so it cannot be recovered
        /// afterwards.
        /// </summary>
        [HttpPost]
        public async Task HardDeleteCuentaPerson(EntityDto<long?> input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            {
                // The id comes from a nullable EntityDto, so a null Id is compared as null and
                // matches no row.
                var cuentaPerson = await this._sosCuentaPersonRepository.FirstOrDefaultAsync(cp => cp.Id == input.Id);
                await _sosCuentaPersonRepository.HardDeleteAsync(cuentaPerson);
                UnitOfWorkManager.Current.SaveChanges();
            }
        }

        /// <summary>
        /// Undoes DeleteCuentaPerson for one link.
        /// </summary>
        [HttpPost]
        public async Task RecoverCuentaPerson(EntityDto<long> input)
        {
            using (UnitOfWorkManager.Current.SetTenantId(this.AbpSession.TenantId))
            using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete))
            {
                // GetAsync throws when no entity has the id, so an unknown id fails here rather
                // than later on a null.
                var cuentaPerson = await this._sosCuentaPersonRepository.GetAsync(input.Id);
                cuentaPerson.IsDeleted = false;
                await _sosCuentaPersonRepository.UpdateAsync(cuentaPerson);
                UnitOfWorkManager.Current.SaveChanges();
            }
        }
    }
}
