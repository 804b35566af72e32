/*
 * Manages tenant-side SOS parametrization records: accumulator configurations, capture-medium
 * configurations, currencies per country, thresholds, and per-company
 * opening/operation/account/person configurations. Each group has the same set of calls:
 * create-or-update keyed on Id (0 inserts), delete through the repository, recover by switching
 * off ABP's SoftDelete filter and clearing IsDeleted, a paged list filtered by a Name substring
 * and ordered by a dynamic sorting string, and a for-edit read that builds a DTO plus lookup
 * lists. Capture configurations are also tied to background jobs: saving or launching one can
 * enqueue or delete a SosWorkFlowCaptureJob and store the returned job id on the row. The
 * accumulator and capture list and edit calls turn stored profile identifiers into
 * "Key_firstRuleKey" display text through CaptureJobLauncher. Every call requires the
 * "Sos.Tenant.ParametrizationManager" permission and runs on the tenant side.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Auditing;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Abp.Extensions;
using Abp.Linq.Extensions;
using Abp.MultiTenancy;
using Abp.ObjectMapping;
using Abp.Runtime.Session;
using Abp.UI;
using Peltafen.Compliance.Alerts.Parametrization;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Dto;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.RiskMatrix.Parametrization;
using Peltafen.Compliance.SosModule.Capture;
using Peltafen.Compliance.SosModule.Commons.Helpers;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;
using Peltafen.Compliance.Workflows;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Servicio de aplicación de parametrización para SOS.
    /// </summary>
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [AbpAuthorize("Sos.Tenant.ParametrizationManager")]
    public class SosParametrizationApplicationService : SosApplicationServiceBase, ISosParametrizationApplicationService
    {
        /// <summary>
        /// Most repositories here are keyed by long. _empresaRepository uses the default int key,
        /// and the workflow-definition and accumulator repositories are keyed by string.
        /// </summary>
        private readonly IRepository<User, long> _userRepository;
        private readonly IRepository<Empresa> _empresaRepository;
        private readonly IRepository<Country, long> _countryRepository;
        private readonly IRepository<Descriptive, long> _descriptiveRepository;
        private readonly IRepository<ImportConfiguration, long> _importConfigurationRepository;
        private readonly IRepository<WorkflowDefinition, string> _workflowDefinitionRepository;
        private readonly IRepository<MatrixConfiguration, long> _matrixConfigurationRepository;
        private readonly IRepository<RuleConfiguration, long> _ruleConfigurationRepository;
        private readonly IRepository<SosMoneda, long> _sosMonedaRepository;
        private readonly IRepository<SosAcumulatorConfiguration, long> _sosAcumulatorConfigurationRepository;
        private readonly IRepository<SosAcumulator, string> _sosAcumulatorRepository;
        private readonly IRepository<SosCaptureConfiguration, long> _sosCaptureConfigurationRepository;
        private readonly IRepository<SosAperturacionOperacionCuentaPersonConfig, long> _sosApertiracionOperacionCuentaPersonConfigRepository;
        private readonly IRepository<SosUmbral, long> _sosUmbralRepository;
        /// <summary>
        /// Turns profile identifiers into capture profiles that carry a Key and BusinessRuleKeys.
        /// The list methods and GetCaptureConfigForEdit use these to build the display text shown
        /// next to stored identifiers.
        /// </summary>
        private readonly CaptureJobLauncher _captureJobLauncher;

        /// <summary>
        /// Stores each injected dependency without validating it, so a null dependency only shows
        /// up when a method uses it. GetCaptureConfigForEdit is the one method that checks
        /// _captureJobLauncher for null before calling it.
        /// </summary>
        public SosParametrizationApplicationService(IRepository<User, long> userRepository,
            IRepository<Empresa> empresaRepository,
            IRepository<Country, long> countryRepository,
            IRepository<Descriptive, long> descriptiveRepository,
            IRepository<ImportConfiguration, long> importConfigurationRepository,
            IRepository<WorkflowDefinition, string> workflowDefinitionRepository,
            IRepository<MatrixConfiguration, long> matrixConfigurationRepository,
            IRepository<RuleConfiguration, long> ruleConfigurationRepository,
            IRepository<SosMoneda, long> sosMonedaRepository,
            IRepository<SosAcumulatorConfiguration, long> sosAcumulatorConfigurationRepository,
            IRepository<SosAcumulator, string> sosAcumulatorRepository,
            IRepository<SosCaptureConfiguration, long> sosCaptureConfigurationRepository,
            IRepository<SosAperturacionOperacionCuentaPersonConfig, long> sosApertiracionOperacionCuentaPersonConfigRepository,
            IRepository<SosUmbral, long> sosUmbralRepository,
            CaptureJobLauncher captureJobLauncher)
        {
            _userRepository = userRepository;
            _empresaRepository = empresaRepository;
            _countryRepository = countryRepository;
            _descriptiveRepository = descriptiveRepository;
            _importConfigurationRepository = importConfigurationRepository;
            _workflowDefinitionRepository = workflowDefinitionRepository;
            _matrixConfigurationRepository = matrixConfigurationRepository;
            _ruleConfigurationRepository = ruleConfigurationRepository;
            _sosMonedaRepository = sosMonedaRepository;
            _sosAcumulatorConfigurationRepository = sosAcumulatorConfigurationRepository;
            _sosAcumulatorRepository = sosAcumulatorRepository;
            _sosCaptureConfigurationRepository = sosCaptureConfigurationRepository;
            _sosApertiracionOperacionCuentaPersonConfigRepository = sosApertiracionOperacionCuentaPersonConfigRepository;
            _sosUmbralRepository = sosUmbralRepository;

            //Ganerales
            _captureJobLauncher = captureJobLauncher;
        }

        #region Acumuladores

        /// <summary>
        /// create or update a registro de configuracion de acumulador
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task CreateOrUpdateAcumulador(SosAcumulatorConfigurationEditInput input)
        {
            // In ABP, GetTenantId throws when the session has no tenant, so this call also stops a
            // host-side request before any write happens.
            int tenantId = AbpSession.GetTenantId();
            SosAcumulatorConfiguration acum;

            //Si no ah llegado la configurancion de base de datos se le mandara la configurancion por defecto
            if (input.AcumulatorBusinessLayerConfiguration.IsNullOrWhiteSpace())
                input.AcumulatorBusinessLayerConfiguration = this.sosAcumulatorBusinessLayer.GetAcumulatorConfiguration(input.Acumulator);

            // Id 0 marks a new row. Any other id is mapped onto a new SosAcumulatorConfiguration
            // instance and passed to UpdateAsync, so the mapped fields of the input replace the
            // stored values wholesale.
            if (input.Id == 0)
                acum = await _sosAcumulatorConfigurationRepository.InsertAsync(input.MapTo<SosAcumulatorConfiguration>());
            else
                acum = await _sosAcumulatorConfigurationRepository.UpdateAsync(input.MapTo<SosAcumulatorConfiguration>());

            // The single-active rule is checked after the insert or update is queued but before
            // the flush. If this row is active and another active row exists, the
            // UserFriendlyException leaves the unit of work uncompleted, so the queued change is
            // not committed. Example: row 3 is active and row 5 is saved with IsActive true; the
            // query finds row 3 and the save is refused.
            if (acum.IsActive)
            {
                // This query reads the database, which does not yet hold the pending change.
                // Excluding acum.Id keeps an already active row under edit from matching itself.
                var data = await _sosAcumulatorConfigurationRepository.FirstOrDefaultAsync(x => x.Id != acum.Id && x.IsActive == true);

                if (data != null)
                    throw new UserFriendlyException("Espiracion", "El acumulador que intenta activar se encuentra inactivo o existe un acumulador activo anteriormente.");
            }

            // Flushing here makes save errors surface inside this call rather than when the
            // surrounding unit of work completes.
            await CurrentUnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// elimina una configuracion de acumulador por id
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task DeleteAcumulador(EntityDto<long> input)
        {
            // ABP's SoftDelete filter applies to this lookup, so an id that is already marked
            // deleted is not found. RecoverAcumulador undoes the delete by clearing IsDeleted.
            var acumuladorConfiguration = await _sosAcumulatorConfigurationRepository.FirstOrDefaultAsync(input.Id);
            await _sosAcumulatorConfigurationRepository.DeleteAsync(acumuladorConfiguration);
        }

        /// <summary>
        /// recupera una configuracion de acumulador por id
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task RecoverAcumulador(EntityDto<long> input)
        {
            // The SoftDelete filter is off only inside this using block, which lets the lookup
            // reach rows already marked deleted. The flush runs before the filter comes back on.
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            {
                var acumuladorConfiguration = await _sosAcumulatorConfigurationRepository.FirstOrDefaultAsync(input.Id);
                acumuladorConfiguration.IsDeleted = false;
                await CurrentUnitOfWork.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Obtiene un listado paginado de configuraciones de acumulador.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<PagedResultDto<SosAcumulatorConfigurationDto>> GetAcumuladoresForList(NamePagedSortedAndFilteredWithShowDeletedItemsInputDto input)
        {
            int tenantId = AbpSession.GetTenantId();
            // ShowDeletedItems is passed to CreateQuery together with the repository, in the same
            // way as in every list method of this service.
            var query = _sosAcumulatorConfigurationRepository.CreateQuery(input.ShowDeletedItems);

            if (!input.Name.IsNullOrWhiteSpace())
                query = query.Where(item => item.Name.Contains(input.Name));

            // The count is taken on the filtered query before sorting and paging, so TotalCount
            // covers every match. Example: 37 matches with a page size of 10 return 37 and a page
            // of at most 10 rows.
            var rowCount = await query.CountAsync();

            // The string overload of OrderBy comes from System.Linq.Dynamic.Core, so input.Sorting
            // is parsed as an expression such as "Name desc". A name that is not a property of the
            // entity makes the call throw.
            var acumuladores = await query.OrderBy(input.Sorting)
                .PageBy(input)
                .ToListAsync();

            // Display values are filled in memory after mapping, one row at a time. For each
            // non-empty identifier the text is the profile Key and its first business rule key
            // joined by an underscore. Example: Key "CAP" with rule keys ["R1","R2"] gives
            // "CAP_R1". With no rule keys, FirstOrDefault yields null, interpolation turns it into
            // an empty string, and the text is "CAP_".
            return new PagedResultDto<SosAcumulatorConfigurationDto>(rowCount, acumuladores.MapTo<List<SosAcumulatorConfigurationDto>>()
                .Select(item =>
                {
                    if (!item.CaptureIdentifier.IsNullOrWhiteSpace())
                    {
                        // The launcher is asked once per row and identifier, so a page of 10 rows
                        // can make up to 20 profile lookups.
                        var configuracion = _captureJobLauncher.GetConfigurationProfile(item.CaptureIdentifier);
                        item.CaptureIdentifierValue = $"{configuracion.Key}_{configuracion.BusinessRuleKeys.FirstOrDefault()}";
                    }

                    if (!item.ImportJobIdentifier.IsNullOrWhiteSpace())
                    {
                        // Same rule as for the capture identifier, applied to the import job
                        // identifier. The two values are set independently, so a row can have
                        // either one, both, or neither.
                        var configuracion = _captureJobLauncher.GetConfigurationProfile(item.ImportJobIdentifier);
                        item.ImportJobIdentifierValue = $"{configuracion.Key}_{configuracion.BusinessRuleKeys.FirstOrDefault()}";
                    }

                    return item;
                })
            .ToList());
        }

        /// <summary>
        /// Obtiene una configuracion de acumulador por id para su edicion.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<SosAcumulatorConfigurationEditDto> GetAcumuladorForEdit(EntityDto<long> input)
        {
            int tenantId = AbpSession.GetTenantId();
            // This method fills the loaded entity's PlataformClientFeatures, column renderer
            // groups and filter column lists before it builds the DTO; the input is not changed.
            var acumuladorConfiguration = await _sosAcumulatorConfigurationRepository
                .FirstOrDefaultAsync(input.Id);

            // Each profile definition can add up to three permission entries, one per keyword
            // ("acumulador", "captura", "importacion"), plus column renderers for its
            // "columnasdocumento" entries.
            foreach (var entity in SosConstants.ProfileConfigDefinitions)
            {
                // The match is a case-insensitive substring test on FilterOrder, done with
                // ToLower. Example: a FilterOrder of "Perfil.ColumnasDocumento.Cliente" counts as
                // a "columnasdocumento" entry.
                var columnasDocumentoConfigDefinitions = entity.Descriptionvalues.Where(entityKey => entityKey.FilterOrder.ToLower().Contains("columnasdocumento")).ToList();
                var columnasDocumentoIdentifiers = columnasDocumentoConfigDefinitions.Select(cfg => cfg.Functionality.EntityKey).ToArray();

                PermissionGrantedValidation permissionGrantedValidation;

                // When several description values contain the keyword, only the first one is used;
                // its Functionality.EntityKey and FilterOrder become the permission's identifier
                // and name.
                if (entity.Descriptionvalues.Any(entityKey => entityKey.FilterOrder.ToLower().Contains("acumulador")))
                {
                    permissionGrantedValidation = new PermissionGrantedValidation();
                    permissionGrantedValidation.EntityKeyIdentifier = entity.Descriptionvalues.Where(entityKey => entityKey.FilterOrder.ToLower().Contains("acumulador")).FirstOrDefault().Functionality.EntityKey;
                    permissionGrantedValidation.PermissionName = entity.Descriptionvalues.Where(entityKey => entityKey.FilterOrder.ToLower().Contains("acumulador")).FirstOrDefault().FilterOrder;

                    acumuladorConfiguration.PlataformClientFeatures.PermissionsGrantedValidation.Add(permissionGrantedValidation);
                }

                // Same construction as the "acumulador" entry, keyed on "captura" in FilterOrder.
                if (entity.Descriptionvalues.Any(entityKey => entityKey.FilterOrder.ToLower().Contains("captura")))
                {
                    permissionGrantedValidation = new PermissionGrantedValidation();
                    permissionGrantedValidation.EntityKeyIdentifier = entity.Descriptionvalues.Where(entityKey => entityKey.FilterOrder.ToLower().Contains("captura")).FirstOrDefault().Functionality.EntityKey;
                    permissionGrantedValidation.PermissionName = entity.Descriptionvalues.Where(entityKey => entityKey.FilterOrder.ToLower().Contains("captura")).FirstOrDefault().FilterOrder;

                    acumuladorConfiguration.PlataformClientFeatures.PermissionsGrantedValidation.Add(permissionGrantedValidation);
                }

                // Same construction again, keyed on "importacion" in FilterOrder.
                if (entity.Descriptionvalues.Any(entityKey => entityKey.FilterOrder.ToLower().Contains("importacion")))
                {
                    permissionGrantedValidation = new PermissionGrantedValidation();
                    permissionGrantedValidation.EntityKeyIdentifier = entity.Descriptionvalues.Where(entityKey => entityKey.FilterOrder.ToLower().Contains("importacion")).FirstOrDefault().Functionality.EntityKey;
                    permissionGrantedValidation.PermissionName = entity.Descriptionvalues.Where(entityKey => entityKey.FilterOrder.ToLower().Contains("importacion")).FirstOrDefault().FilterOrder;

                    acumuladorConfiguration.PlataformClientFeatures.PermissionsGrantedValidation.Add(permissionGrantedValidation);
                }

                // Column renderers are merged per entity type. If the configuration already has a
                // group for this EntityKey that holds at least one column, only columns whose Name
                // is not yet present are appended, so existing columns keep their order and
                // settings. Otherwise a new group is built from all the metadata. Example:
                // existing [A, B] and metadata [B, C] give [A, B, C].
                if (columnasDocumentoIdentifiers.Any())
                {
                    PlataformFeatures plataformFeatures = new PlataformFeatures();
                    plataformFeatures.EntityTypeIdentifier = entity.Functionality.EntityKey;

                    if (acumuladorConfiguration.ListColumnsRenderersForAcumulatorTable.Any(x => x.EntityTypeIdentifier == plataformFeatures.EntityTypeIdentifier)
                        && acumuladorConfiguration.ListColumnsRenderersForAcumulatorTable.First(x => x.EntityTypeIdentifier == plataformFeatures.EntityTypeIdentifier).ColumnNamesRenderers.Any())
                    {
                        var plataformFeaturesExiting = acumuladorConfiguration.ListColumnsRenderersForAcumulatorTable
                            .First(x => x.EntityTypeIdentifier == plataformFeatures.EntityTypeIdentifier);

                        // Metadata comes from the "BaseDatos" source for this definition's
                        // columnasdocumento identifiers. Existing columns are matched by Name
                        // only.
                        foreach (EntityColumnMetadata column in GetColumnsMetadata("BaseDatos", columnasDocumentoIdentifiers))
                        {
                            if (!plataformFeaturesExiting.ColumnNamesRenderers.Any(x => x.Name == column.Name))
                            {
                                plataformFeaturesExiting.ColumnNamesRenderers.Add(new ColumnFeatures(column));
                            }
                        }
                    }
                    else
                    {
                        plataformFeatures.ColumnNamesRenderers = GetColumnsMetadata("BaseDatos", columnasDocumentoIdentifiers)
                        .Select(item => new ColumnFeatures(item)).ToList();

                        acumuladorConfiguration.ListColumnsRenderersForAcumulatorTable.Add(plataformFeatures);
                    }
                }
            }

            // Only companies flagged IEmpresaCanProcessRuleConfigurations that are not deleted
            // appear in the edit DTO.
            var empresas = await _empresaRepository.GetAllListAsync(item => item.IEmpresaCanProcessRuleConfigurations && (!item.IsDeleted));

            // The feature flags are rebuilt only when the stored business-layer configuration
            // string is non-blank. That string only decides whether this block runs; the flag
            // values come from the business layer's configuration for the accumulator name. When
            // the string is blank, PlataformClientFeatures keeps whatever was loaded.
            if (!acumuladorConfiguration.AcumulatorBusinessLayerConfiguration.IsNullOrWhiteSpace())
            {
                // Every flag is read only after GetType().GetProperty confirms that the runtime
                // object declares the member. A configuration object without a given member keeps
                // the default set below instead of failing on the access.
                var businessLayerConfiguration = sosAcumulatorBusinessLayer.GetAcumulatorConfiguration(acumuladorConfiguration.Acumulator);
                var conListadoColumnas = false;
                // noEntidades is the entity count sent to the client. It starts at 1 and becomes 2
                // only when UseIndividualAndCompanyAcounting is true.
                var noEntidades = 1;
                var conSucursales = false;
                var conPaisOrigenDestino = false;
                var conSucursalOrigenDestino = false;
                var conOficialCumplimientoOrigenDestino = false;
                var conAgenciaAduanaOrigenDestino = false;
                var conMensajeSwift = false;
                var conspValidateDataBeforeBuildedListDynamicForTable = false;
                var conspValidateDataAfterBuildedListDynamicForTable = false;
                var conspValidateDataBeforeUpdateIndicatorInMasterParent = false;
                var conViewConfiguraciones = false;

                if (businessLayerConfiguration.IsNotNull())
                {
                    if (businessLayerConfiguration.GetType().GetProperty("UseIndividualAndCompanyAcounting").IsNotNull())
                        noEntidades = businessLayerConfiguration.UseIndividualAndCompanyAcounting ? 2 : noEntidades;

                    // conListadoColumnas depends only on AcumuladorColumns being declared, not on
                    // how many columns it holds.
                    if (businessLayerConfiguration.GetType().GetProperty("AcumuladorColumns").IsNotNull())
                    {
                        conListadoColumnas = true;

                        // Filter columns are seeded from the business layer only when both stored
                        // lists are empty; once either list holds a column, the stored choices
                        // stay untouched. Example: an empty ByEntity list with Table = [X] adds
                        // nothing to either list.
                        if (!acumuladorConfiguration.ColumnsForFilterByEntity.Any() && !acumuladorConfiguration.ColumnsForFilterTable.Any())
                        {
                            //Agrega todas las columnas de la tabla que se van a filtrar por entidad  
                            foreach (var item in businessLayerConfiguration.AcumuladorColumns.Where(item => item.ApplyFilterByEmpresa).ToList())
                            {
                                // A column with both ApplyFilterByEmpresa and
                                // ApplyFilterByPantalla set is mapped twice, into two separate
                                // EntityColumnMetadata objects, one for each list.
                                EntityColumnMetadata entityColumnMetadata = new EntityColumnMetadata();
                                item.MapTo(entityColumnMetadata);
                                acumuladorConfiguration.ColumnsForFilterByEntity.Add(entityColumnMetadata);
                            }

                            //Agrega todas las columnas de la tabla que se van a filtrar por la pantalla
                            foreach (var item in businessLayerConfiguration.AcumuladorColumns.Where(item => item.ApplyFilterByPantalla).ToList())
                            {
                                EntityColumnMetadata entityColumnMetadata = new EntityColumnMetadata();
                                item.MapTo(entityColumnMetadata);
                                acumuladorConfiguration.ColumnsForFilterTable.Add(entityColumnMetadata);
                            }
                        }
                    }

                    if (businessLayerConfiguration.GetType().GetProperty("UseSucursalesByEmpresa").IsNotNull())
                        conSucursales = businessLayerConfiguration.UseSucursalesByEmpresa is true;

                    if (businessLayerConfiguration.GetType().GetProperty("UsedPaisOrigenDestino").IsNotNull())
                        conPaisOrigenDestino = businessLayerConfiguration.UsedPaisOrigenDestino is true;

                    if (businessLayerConfiguration.GetType().GetProperty("UsedSucursalOrigenDestino").IsNotNull())
                        conSucursalOrigenDestino = businessLayerConfiguration.UsedSucursalOrigenDestino is true;

                    if (businessLayerConfiguration.GetType().GetProperty("UsedOficialCumplimientoOrigenDestino").IsNotNull())
                        conOficialCumplimientoOrigenDestino = businessLayerConfiguration.UsedOficialCumplimientoOrigenDestino is true;

                    if (businessLayerConfiguration.GetType().GetProperty("UsedAgenciaAduanaOrigenDestino").IsNotNull())
                        conAgenciaAduanaOrigenDestino = businessLayerConfiguration.UsedAgenciaAduanaOrigenDestino is true;

                    if (businessLayerConfiguration.GetType().GetProperty("UsedSWIFTMsgOrigenDestino").IsNotNull())
                        conMensajeSwift = businessLayerConfiguration.UsedSWIFTMsgOrigenDestino is true;

                    if (businessLayerConfiguration.GetType().GetProperty("spValidateDataBeforeBuildedListDynamicForTable").IsNotNull())
                        conspValidateDataBeforeBuildedListDynamicForTable = businessLayerConfiguration.spValidateDataBeforeBuildedListDynamicForTable is true;

                    if (businessLayerConfiguration.GetType().GetProperty("spValidateDataAfterBuildedListDynamicForTable").IsNotNull())
                        conspValidateDataAfterBuildedListDynamicForTable = businessLayerConfiguration.spValidateDataAfterBuildedListDynamicForTable is true;

                    if (businessLayerConfiguration.GetType().GetProperty("spValidateDataBeforeUpdateIndicatorInMasterParent").IsNotNull())
                        conspValidateDataBeforeUpdateIndicatorInMasterParent = businessLayerConfiguration.spValidateDataBeforeUpdateIndicatorInMasterParent is true;

                    if (businessLayerConfiguration.GetType().GetProperty("ViewWithoutCloudUIConfigurations").IsNotNull())
                        conViewConfiguraciones = businessLayerConfiguration.ViewWithoutCloudUIConfigurations is true;
                }

                // All twelve features are written whenever this block runs. Flags whose member is
                // missing are therefore stored as false (or as 1 entity), replacing whatever
                // values were loaded.
                acumuladorConfiguration.PlataformClientFeatures.NoEntidades = noEntidades;
                acumuladorConfiguration.PlataformClientFeatures.LiquidarMensajeSWIFT = conMensajeSwift;
                acumuladorConfiguration.PlataformClientFeatures.UseListadoClasesDeColumnas = conListadoColumnas;
                acumuladorConfiguration.PlataformClientFeatures.UseSucursales = conSucursales;
                acumuladorConfiguration.PlataformClientFeatures.UseOficinaCumplimienoOrigenDestino = conOficialCumplimientoOrigenDestino;
                acumuladorConfiguration.PlataformClientFeatures.UseAgenciaAduanaOrigenDestino = conAgenciaAduanaOrigenDestino;
                acumuladorConfiguration.PlataformClientFeatures.UsePaisOrigenDestino = conPaisOrigenDestino;
                acumuladorConfiguration.PlataformClientFeatures.UseSucursalesOrigenDestino = conSucursalOrigenDestino;
                // The three stored-procedure validation flags map to features with different
                // names: before-build goes to UseAlgorithmResultScheduler, after-build to
                // PostDataCaptureBuild, and before-master-update to
                // PostDataCaptureErrorPartsBuild.
                acumuladorConfiguration.PlataformClientFeatures.UseAlgorithmResultScheduler = conspValidateDataBeforeBuildedListDynamicForTable;
                acumuladorConfiguration.PlataformClientFeatures.PostDataCaptureBuild = conspValidateDataAfterBuildedListDynamicForTable;
                acumuladorConfiguration.PlataformClientFeatures.PostDataCaptureErrorPartsBuild = conspValidateDataBeforeUpdateIndicatorInMasterParent;
                acumuladorConfiguration.PlataformClientFeatures.ViewConfigurationUserInterface = conViewConfiguraciones;
            }

            // The DTO combines the entity's fields with lookup lists loaded here. Those lists are
            // the column classes, the ACUMULADORCLIENTE functionalities, the active import
            // configurations, and the current tenant's active rule and matrix configurations. The
            // awaits inside the initializer run one after another.
            return new SosAcumulatorConfigurationEditDto
            {
                Acumulator = acumuladorConfiguration.Acumulator,
                AcumulatorBusinessLayerConfiguration = acumuladorConfiguration.AcumulatorBusinessLayerConfiguration,
                AcumulatorCaptureIdentifier = acumuladorConfiguration.CaptureIdentifier,
                AcumulatorImportJobIdentifier = acumuladorConfiguration.ImportJobIdentifier,
                RuleConfigurationForProcessIdentifier = acumuladorConfiguration.RuleConfigurationForProcessIdentifier,
                AcumulatorId = acumuladorConfiguration.Id,
                PublicarEnPortalUsuario = acumuladorConfiguration.PublicarEnPortalUsuario,
                UseCongruenceSchemaForOurApplicationEngine = acumuladorConfiguration.UseCongruenceSchemaForOurApplicationEngine,
                NotifyUpdatesByEmail = acumuladorConfiguration.NotifyUpdatesByEmail,
                UseInDataCapture = acumuladorConfiguration.UseInDataCapture,
                UseInDataImport = acumuladorConfiguration.UseInDataImport,
                UsePostProcessButton = acumuladorConfiguration.UsePostProcessButton,
                UseDataViewResult = acumuladorConfiguration.UseDataViewResult,
                UseMasterWithOutDetail = acumuladorConfiguration.UseMasterWithOutDetail,
                AcumuladorIdentifierForPostProcessing = acumuladorConfiguration.AcumuladorIdentifierForPostProcessing,
                UseBackgroundJobForPostProcessing = acumuladorConfiguration.UseBackgroundJobForPostProcessing,
                UseSosWorkProcessControl = acumuladorConfiguration.UseSosWorkProcessControl,
                IsActive = acumuladorConfiguration.IsActive,
                PlataformFeatures = acumuladorConfiguration.PlataformClientFeatures.MapTo<PlataformFeaturesDto>(),
                AcumuladorColumnClasses = await GetColumnsClasses("BaseDatos", null),
                Functionalities = await _descriptiveRepository
                    .GetAllListAsync(item => item.Computer.Equals("ACUMULADORCLIENTE")),
                ImportConfigList = await _importConfigurationRepository
                    .GetAllListAsync(item => item.IsActive),
                RuleConfigurations = await _ruleConfigurationRepository
                    .GetAllListAsync(item => item.IsActive && item.TenantId == tenantId),
                MatrixConfigsIdentifierList = await _matrixConfigurationRepository
                    .GetAllListAsync(item => item.IsActive && item.TenantId == tenantId),
                Empresas = empresas,
                ColumnsForFilterByEntity = acumuladorConfiguration.ColumnsForFilterByEntity,
                ColumnsForFilterTable = acumuladorConfiguration.ColumnsForFilterTable,
            };
        }
        #endregion

        #region CONFIGURACION DE MEDIO DE CAPTURA
        /// <summary>
        /// Crear o actualiza un registro de configuracion de captura.
        /// </summary>
        /// <param name="input">dto -Administracion de condifuracion de medio de captura-</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task CreateOrUpdateCaptureConfig(SosCaptureConfigurationEditInput input)
        {
            // As in the accumulator save, GetTenantId throws when the session has no tenant. The
            // value is also stamped on new rows below.
            int tenantId = AbpSession.GetTenantId();

            // existedBackJob is computed once, from input.JobId as sent by the client, and both
            // job decisions in the update branch use it.
            bool existedBackJob = await BackgroundJobManager.IsJobRegisteredAsync<SosWorkFlowCaptureJob>(input.JobId);

            //Si no ah llegado la configurancion de base de datos se le mandara la configurancion por defecto
            if (input.CaptureBusinessLayerConfiguration.IsNullOrWhiteSpace())
                input.CaptureBusinessLayerConfiguration = this.sosAcumulatorBusinessLayer.GetConfigurationCaptureProcess(input.CaptureName);

            // A new row gets the session tenant before mapping. Its generated entity's Id is
            // copied back into input. No job is launched or deleted on this branch.
            if (input.Id == 0)
            {
                input.TenantId = tenantId;
                var captureConfiguration = await _sosCaptureConfigurationRepository.InsertAsync(input.MapTo<SosCaptureConfiguration>());

                input.Id = captureConfiguration.Id;
            }
            else
            {
                var captureConfiguration = await _sosCaptureConfigurationRepository.FirstOrDefaultAsync(input.Id);
                // A job is launched when the stored row either names a job id while existedBackJob
                // is false, or has a blank job id, and the input asks for job processing. Example:
                // stored JobId empty and UseCaptureWithProcessByJob true cause a launch. Stored
                // JobId "abc" with existedBackJob true causes none.
                if (((captureConfiguration.JobId.IsNotNull() && existedBackJob == false) || captureConfiguration.JobId.IsNullOrWhiteSpace()) && input.UseCaptureWithProcessByJob)
                {
                    // The edit input is passed as the EntityDto, so only its Id is used.
                    // LaunchCaptureBackgroundJob then reads JobId and UseCaptureWithProcessByJob
                    // from the database itself, which means the stored flag, not the new input
                    // value, decides whether the new job id is written to the row.
                    await LaunchCaptureBackgroundJob(input);
                    // The job id the launch stored on the row is kept through the mapping below.
                    input.JobId = captureConfiguration.JobId;
                }

                // When the input switches job processing off and a job id with a registered job
                // exists, that job is deleted before the row is updated.
                if (captureConfiguration.JobId.IsNotNull() && existedBackJob && !input.UseCaptureWithProcessByJob)
                    await BackgroundJobManager.DeleteAsync(captureConfiguration.JobId);

                // MapTo(captureConfiguration) copies the input onto the loaded entity, so
                // UpdateAsync updates that entity with the input's mapped values, including JobId.
                await _sosCaptureConfigurationRepository.UpdateAsync(input.MapTo(captureConfiguration));
            }

            await CurrentUnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Elimina un registro de configuracion de captura por id
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task DeleteCaptureConfig(EntityDto<long> input)
        {
            var captureConfiguration = await _sosCaptureConfigurationRepository.FirstOrDefaultAsync(input.Id);
            // A registered job is deleted before its configuration. A JobId that names no
            // registered job is left as it is, and the row is then deleted.
            if (captureConfiguration.JobId.IsNotNull() && BackgroundJobManager.IsJobRegisteredAsync<SosWorkFlowCaptureJob>(captureConfiguration.JobId).Result)
                await BackgroundJobManager.DeleteAsync(captureConfiguration.JobId);

            await _sosCaptureConfigurationRepository.DeleteAsync(captureConfiguration);
        }

        /// <summary>
        /// obtener para edit por id
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>dto</returns>
        [HttpGet]
        public async Task<SosCaptureConfigurationEditDto> GetCaptureConfigForEdit(EntityDto<long> input)
        {
            int tenantId = AbpSession.GetTenantId();
            // The route joins the module name, master model name and workflow model name. Only
            // rule and matrix configurations bound to this workflow route are offered.
            var route = $"{SosConstants.SosModuleName}{GenericDataModel.MasterModelName}{GenericDataModel.WorkFlowModelName}";
            // GetAllList loads every rule configuration into memory, and the filtering on route,
            // tenant, Activo and IsDeleted then runs in memory.
            var ruleConfigurations = _ruleConfigurationRepository
                .GetAllList()
                .Where(x => x.RouteNameWorkFlow.Equals(route) && x.TenantId == tenantId && x.Activo && !x.IsDeleted)
                .ToArray();

            route = $"{SosConstants.SosModuleName}{GenericDataModel.MasterModelName}{GenericDataModel.WorkFlowModelName}";
            // Matrix configurations use the same in-memory filter, with IsActive in place of
            // Activo.
            var matrixConfigurations = _matrixConfigurationRepository
                .GetAllList()
                .Where(x => x.RouteNameWorkFlow.Equals(route) && x.TenantId == tenantId && x.IsActive && !x.IsDeleted)
                .ToArray();

            // For an unknown or soft-deleted id, FirstOrDefaultAsync returns null, and the member
            // accesses further down then throw.
            var datamapper = await _sosCaptureConfigurationRepository.FirstOrDefaultAsync(input.Id);

            var listBEImported = new List<NameValue>();
            var parameterizableTypes = new List<Type>();
            // These three types are the entities whose parameterization info is inspected. The
            // same list is used to localize each import entry's business entity type below.
            parameterizableTypes.Add(typeof(SosComplianceTransactionPerson));
            parameterizableTypes.Add(typeof(SosComplianceTransactionOthers));
            parameterizableTypes.Add(typeof(AppBaseSwiftMessage));

            var parameterizationInfoBrokers = GetParameterizationInfo(parameterizableTypes.ToArray());

            // Only the info whose base class type is declared inside SosCaptureConfiguration can
            // supply choices; with no match, listBEImported stays an empty list.
            var mapperNameValue = parameterizationInfoBrokers.Where(x => x.BaseClassType.DeclaringType == typeof(SosCaptureConfiguration))
                .FirstOrDefault();

            if (mapperNameValue != null && mapperNameValue.MemberInfo != null)
                listBEImported = mapperNameValue.MemberInfo.GetAttributeOfType<StringChoiceValueItemAttribute>()
                    .Choices;
            var sosCaptureConfigurationImportCnfgDto = new List<SosCaptureConfigurationImportCnfgDto>();

            // Each stored import configuration becomes a DTO. Its SelectedItem pairs the raw
            // BussinessEntityType with localized text resolved against parameterizableTypes.
            foreach (var item in datamapper.ImportConfigurationList)
            {
                sosCaptureConfigurationImportCnfgDto.Add(new SosCaptureConfigurationImportCnfgDto
                {
                    ImportConfigurationId = item.ImportConfigurationId,
                    IdentificationCode = item.IdentificationCode,
                    Name = item.Name,
                    SelectedItem = new NameValue(item.BussinessEntityType, item.BussinessEntityType.GetLocalizedString(parameterizableTypes))
                });
            }

            // Each of these three flags defaults to false and takes the stored value only when the
            // runtime type exposes the property.
            bool useTransactionalProcess = false;
            if (datamapper.GetType().GetProperty("UseTransactionalProcess") != null)
                useTransactionalProcess = datamapper.UseTransactionalProcess;

            bool useSpecificRowProcess = false;
            if (datamapper.GetType().GetProperty("UseSpecificRowProcess") != null)
                useSpecificRowProcess = datamapper.UseSpecificRowProcess;

            bool useCaptureWithProcessByJob = false;
            if (datamapper.GetType().GetProperty("UseCaptureWithProcessByJob") != null)
                useCaptureWithProcessByJob = datamapper.UseCaptureWithProcessByJob;

            // SelectedCaptureKeyIdentifier is looked up from ConfigurationProfilesKeyIdentifier.
            // It falls back to an empty CaptureProfileIdentifier only when no launcher was
            // injected.
            return new SosCaptureConfigurationEditDto
            {
                Id = datamapper.Id,
                CaptureName = datamapper.CaptureName,
                DescriptionOfTheScope = datamapper.DescriptionOfTheScope,
                WindowsFormsConnectionString = datamapper.WindowsFormsConnectionString,
                Servidor = datamapper.Servidor,
                UseMasterWithOutDetail = datamapper.UseMasterWithOutDetail,
                PostProcessingIdentifier = datamapper.PostProcessingIdentifier,
                DatabaseName = datamapper.DatabaseName,
                DatabaseUser = datamapper.DatabaseUser,
                Password = datamapper.Password,
                ConfigurationProfilesKeyIdentifier = datamapper.ConfigurationProfilesKeyIdentifier,
                SelectedCaptureKeyIdentifier = _captureJobLauncher != null ? _captureJobLauncher.GetConfigurationProfile(datamapper.ConfigurationProfilesKeyIdentifier) : new CaptureProfileIdentifier(),
                CaptureIdentifierDescription = datamapper.CaptureIdentifierDescription,
                RuleConfigurationLoadIdentifier = datamapper.RuleConfigurationLoadIdentifier,
                RuleConfigurationLoadIdentifierDescription = datamapper.RuleConfigurationLoadIdentifierDescription,
                ImportConfigurationList = sosCaptureConfigurationImportCnfgDto,
                JobId = datamapper.JobId,
                CaptureBusinessLayerConfiguration = datamapper.CaptureBusinessLayerConfiguration,
                UseInformationManagementService = datamapper.UseInformationManagementService,
                UseMatrixForCaptureLoadIdentifier = datamapper.UseMatrixForCaptureLoadIdentifier,
                RuleConfigurationsList = ruleConfigurations,
                MatrixConfigsIdentifierList = matrixConfigurations,
                RequestSignatureLoadIdentifier = datamapper.RequestSignatureLoadIdentifier,
                RequestSignatureLoadIdentifierDescription = datamapper.RequestSignatureLoadIdentifierDescription,
                UseTransactionalProcess = useTransactionalProcess,
                UseSpecificRowProcess = useSpecificRowProcess,
                UseCaptureWithProcessByJob=useCaptureWithProcessByJob,
                ViewWithoutCloudUIConfigurations = datamapper.ViewWithoutCloudUIConfigurations
            };
        }

        /// <summary>
        /// Recupera un registro de configuracion de captura por id
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task RecoverCaptureConfig(EntityDto<long> input)
        {
            // Same recovery pattern as RecoverAcumulador: the lookup and the flush both happen
            // while the SoftDelete filter is off.
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            {
                var captureConfiguration = await _sosCaptureConfigurationRepository.FirstOrDefaultAsync(input.Id);

                captureConfiguration.IsDeleted = false;
                await CurrentUnitOfWork.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Obtiene un listado paginado de configuraciones de captura.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<PagedResultDto<SosCaptureConfigurationDto>> GetCaptureConfigForList(NamePagedSortedAndFilteredWithShowDeletedItemsInputDto input)
        {
            // GetTenantId throws when the session has no tenant, so this list is only served
            // within a tenant.
            int tenantId = AbpSession.GetTenantId();
            var query = _sosCaptureConfigurationRepository.CreateQuery(input.ShowDeletedItems);

            if (!input.Name.IsNullOrWhiteSpace())
                query = query.Where(item => item.CaptureName.Contains(input.Name) || item.CaptureIdentifierDescription.Contains(input.Name));

            // This filter is ANDed with the one above, which takes the same alternatives. A row
            // must contain the text in CaptureName or in CaptureIdentifierDescription.
            Expression<Func<SosCaptureConfiguration, bool>> expCampo = (col => col.CaptureName.Contains(input.Name) ||
                col.CaptureIdentifierDescription.Contains(input.Name));

            if (!input.Name.IsNullOrWhiteSpace())
                query = query.Where(expCampo);

            // Counted before paging, so the total reflects every row that passes the Name filter.
            var rowCount = await query.CountAsync();

            // Sorting and paging stay part of the query, and the next line materializes only the
            // requested page.
            var resultQuery = query.OrderBy(input.Sorting).PageBy(input);

            var captureConfigurations = await resultQuery.ToListAsync();

            // For each row on the page, ImportConfigurationList is replaced by the full
            // ImportConfiguration rows whose Id appears among the stored entries'
            // ImportConfigurationId. That is one query per row.
            foreach (var item in captureConfigurations)
            {
                item.ImportConfigurationList = await _importConfigurationRepository
                    .GetAll().Where(x => item.ImportConfigurationList.Select(y => y.ImportConfigurationId).Contains(x.Id)).ToListAsync();

                // The profile is matched on Identifier. With no match, the display value stays
                // unset; with a match it is Key_firstRuleKey, as in the accumulator list.
                var profile = await _captureJobLauncher.GetProfiles().FirstOrDefaultAsync(p => p.Identifier == item.ConfigurationProfilesKeyIdentifier);

                if (profile != null)
                    item.ConfigurationProfilesKeyIdentifierValue = $"{profile.Key}_{profile.BusinessRuleKeys.FirstOrDefault()}";
            }

            // Mapping happens after enrichment, so the DTOs carry the replaced import lists and
            // the profile display values.
            return new PagedResultDto<SosCaptureConfigurationDto>(
                    rowCount,
                    captureConfigurations.MapTo<List<SosCaptureConfigurationDto>>()
                );
        }

        /// <summary>
        /// Obtiene un objeto para identificar el lanzamiento
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<SosCaptureLaunchBusinessProcessOnlyDto> GetLaunchBusinessProcessWithoutCaptureDialogInfo(EntityDto<long> input)
        {
            // The DbContext gives direct access to ComplianceFrameworkSequenceItems and to the
            // self-join of Descriptives below.
            var context = _dbContextProvider.GetDbContext();

            // If the id finds no row, captureConfiguration is null, and the property accesses that
            // follow throw.
            var captureConfiguration = await _sosCaptureConfigurationRepository.FirstOrDefaultAsync(input.Id);
            // The post-processing sequence value is matched against descriptive detail rows whose
            // parent key is this configuration's id. Without a sequence item nothing matches.
            var result = await context.ComplianceFrameworkSequenceItems.FirstOrDefaultAsync(item => item.SequenceKey == captureConfiguration.PostProcessingIdentifier);
            // Value and detail rows are paired on the same Functionality EntityKey and
            // FilterOrder. The value row must be a process parameter under the fixed parent key.
            // The detail row must be a process detail whose Parentkey equals this configuration id
            // as text and whose code or description equals the sequence value. Example: for
            // input.Id 42 the detail must have Parentkey "42". The first matching value row
            // supplies the display text.
            var descriptive = result == null ? null : await (from valor in context.Descriptives
                                     join detalle in context.Descriptives
                                     on new { valor.Functionality.EntityKey, valor.Functionality.FilterOrder }
                                     equals new { detalle.Functionality.EntityKey, detalle.Functionality.FilterOrder }
                                     where valor.Computer.Contains($"{DescritiveTableName.PARAMETRO}{DescritiveTableName.PROCESO}")
                                     && valor.Parentkey == $"{DescritiveTableName.Parameter}{DescritiveTableName.PROCESO}{DescritiveTableName.Key}"
                                     && detalle.Computer.Contains($"{DescritiveTableName.DETALLE}{DescritiveTableName.PROCESO}")
                                     && input.Id.ToString().Equals(detalle.Parentkey)
                                     && detalle.GetCodeOrDescription == result.SequenceValue
                                     select valor).FirstOrDefaultAsync();
            // HasBusinessProcessCapturesExcelFiles is set to true on this path. When no
            // descriptive row matched, the display value falls back to the raw
            // PostProcessingIdentifier.
            return new SosCaptureLaunchBusinessProcessOnlyDto
            {
                HasBusinessProcessCapturesExcelFiles = true,
                BusinessProcess = captureConfiguration.PostProcessingIdentifier,
                BusinessProcessValue = descriptive != null ? descriptive.GetCodeOrDescription : captureConfiguration.PostProcessingIdentifier
            };
        }

        /// <summary>
        /// Encola el trabajo en segundo plano de captura de la configuracion indicada.
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task LaunchCaptureBackgroundJob(EntityDto<long> input)
        {
            var context = _dbContextProvider.GetDbContext();
            // Only JobId and UseCaptureWithProcessByJob are projected, so no entity is loaded or
            // tracked. An unknown id yields null, and the next line then throws.
            var captureConfiguration = await (from x in context.SosCaptureConfigurations
                                     where x.Id == input.Id
                                     select new
                                     {
                                         x.JobId,
                                         x.UseCaptureWithProcessByJob
                                     }).FirstOrDefaultAsync();

            var jobId = captureConfiguration.JobId;
            var existedBackJob = await BackgroundJobManager.IsJobRegisteredAsync<SosWorkFlowCaptureJob>(jobId);

            // A job is enqueued when the stored id is non-null but not registered, or when it is
            // blank. Example: JobId null fails IsNotNull but passes IsNullOrWhiteSpace, so a job
            // is enqueued. JobId "j1" with a registered job skips the enqueue.
            if ((jobId.IsNotNull() && existedBackJob == false) || jobId.IsNullOrWhiteSpace())
            {
                // EnqueueAsync returns the new job id. It replaces the local jobId, so the
                // deletion check below sees the new id.
                jobId = await BackgroundJobManager.EnqueueAsync<SosWorkFlowCaptureJob, SosCaptureLaunchInfo>(new SosCaptureLaunchInfo
                {
                    CaptureConfigIdentifierId = input.Id,
                    SosPostBackUrlPostProcessed = SosConstants.ApiNameControllerPath,
                    SosPostBackUrlFileCopy = SosConstants.ApiNameControllerPath,
                    UseSosWorkProcessControl = true
                });

                // Only a configuration that asks for job processing keeps the id; for another, a
                // second launch would remove the pending one below.
                if (captureConfiguration.UseCaptureWithProcessByJob)
                    _sosCaptureConfigurationRepository.Update(input.Id, x => x.JobId = jobId);
            }

            // existedBackJob still holds its value from before any enqueue. A registered job of a
            // configuration not set for job processing is deleted here. A job just enqueued
            // because the old id was unregistered is not deleted, since existedBackJob is false on
            // that path.
            if (jobId.IsNotNull() && existedBackJob && !captureConfiguration.UseCaptureWithProcessByJob)
                await BackgroundJobManager.DeleteAsync(jobId);
        }

        /// <summary>
        /// Encola el trabajo en segundo plano de la configuracion indicada sin captura.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task LaunchCaptureBackgroundJobWithoutCapture(EntityDto<long> input)
        {
            // Unlike the job launched above, the job enqueued here does not have its id written
            // back to the configuration.
            var captureConfiguration = await _sosCaptureConfigurationRepository.FirstOrDefaultAsync(input.Id);

            // UseTransactionalProcess selects the job type: SosParametrizationJobWithoutCapture
            // when true, SosParametrizationJobWithNoCapture otherwise. Both receive the same
            // launch info.
            if (captureConfiguration.UseTransactionalProcess)
            {
                await BackgroundJobManager.EnqueueAsync<SosParametrizationJobWithoutCapture, SosCaptureLaunchInfo>(new SosCaptureLaunchInfo
                {
                    CaptureConfigIdentifierId = input.Id,
                    SosPostBackUrlPostProcessed = SosConstants.ApiNameControllerPath,
                    SosPostBackUrlFileCopy = SosConstants.ApiNameControllerPath,
                    UseSosWorkProcessControl = true
                });
            }
            else
            {
                await BackgroundJobManager.EnqueueAsync<SosParametrizationJobWithNoCapture, SosCaptureLaunchInfo>(new SosCaptureLaunchInfo
                {
                    CaptureConfigIdentifierId = input.Id,
                    SosPostBackUrlPostProcessed = SosConstants.ApiNameControllerPath,
                    SosPostBackUrlFileCopy = SosConstants.ApiNameControllerPath,
                    UseSosWorkProcessControl = true
                });
            }
        }
        #endregion

        #region CONFIGURACION DE AMBITO REGIONAL
        /// <summary>
        /// Crear o actualiza un registro de configuracion de ambito regional
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>dto</returns>
        [HttpPost]
        public async Task<SosMonedaDto> CreateOrUpdateMoneda(SosMonedaEditInput input)
        {
            int tenantId = AbpSession.GetTenantId();
            // PaisIdentifier.Identifier must parse as an int. A non-numeric value makes int.Parse
            // throw FormatException before anything is read or written.
            var paisId = int.Parse(input.PaisIdentifier.Identifier);
            // The country is loaded on both branches, but only the update branch reads it. There,
            // pais.Id throws when no country has that id.
            var pais = await _countryRepository.FirstOrDefaultAsync(paisId);
            SosMoneda moneda;

            // The insert branch sets only CountryId from the parsed id, then saves and returns on
            // its own. The save and return at the end of the method therefore run only for
            // updates.
            if (input.Id == 0)
            {
                var entity = input.MapTo<SosMoneda>();

                entity.CountryId = paisId;

                moneda = await _sosMonedaRepository.InsertAsync(entity);

                await CurrentUnitOfWork.SaveChangesAsync();

                return moneda.MapTo<SosMonedaDto>();
            }
            else
            {
                // Update(id, action) loads the row and applies the lambda, so only these six
                // fields change and every other stored field keeps its value.
                _sosMonedaRepository.Update(input.Id, x =>
                {
                    x.CodigoMoneda = input.CodigoMoneda;
                    x.NombreMoneda = input.NombreMoneda;
                    x.CotizacionMoneda = input.CotizacionMoneda;
                    x.IsActive = input.IsActive;
                    x.Country = pais;
                    x.CountryId = pais.Id;
                });

                // The read-back gives the updated entity that the final mapping turns into the
                // result DTO.
                moneda = await _sosMonedaRepository.FirstOrDefaultAsync(input.Id);
            }

            await CurrentUnitOfWork.SaveChangesAsync();

            return moneda.MapTo<SosMonedaDto>();
        }

        /// <summary>
        /// Elimina un registro de configuracion de ambito regional.
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task DeleteMoneda(EntityDto<long> input)
        {
            // This removes the row through the repository. RecoverMoneda brings it back by
            // clearing IsDeleted with the SoftDelete filter off.
            var monedaDto = await _sosMonedaRepository.FirstOrDefaultAsync(input.Id);
            await _sosMonedaRepository.DeleteAsync(monedaDto);
        }

        /// <summary>
        /// Obtiene un registro de configuracion de ambito regional por id
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>dto</returns>
        [HttpGet]
        public async Task<SosMonedaEditDto> GetMonedaForEdit(EntityDto<long> input)
        {
            int tenantId = AbpSession.GetTenantId();
            var datamapper = await _sosMonedaRepository.FirstOrDefaultAsync(input.Id);

            // PaisIdentifier uses CountryId as text for the value, which is the same string
            // CreateOrUpdateMoneda parses back with int.Parse. It uses the country's
            // identification for the name. It reads the Country navigation of the loaded row.
            return new SosMonedaEditDto
            {
                Id = datamapper.Id,
                CodigoMoneda = datamapper.CodigoMoneda,
                NombreMoneda = datamapper.NombreMoneda,
                CotizacionMoneda = datamapper.CotizacionMoneda,
                IsActive = datamapper.IsActive,
                Paises = await _countryRepository.GetAllListAsync(),
                PaisIdentifier = new NameValue(datamapper.CountryId.ToString(), datamapper.Country.CountryIdentification.ToString()),
            };
        }

        /// <summary>
        /// Obtiene un listado paginado de configuraciones de ambito regional.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<PagedResultDto<SosMonedaDto>> GetMonedasForList(NamePagedSortedAndFilteredWithShowDeletedItemsInputDto input)
        {
            int tenantId = AbpSession.GetTenantId();
            // Same list pattern as the other groups: optional deleted rows, a Name filter, a count
            // before paging, then dynamic sorting.
            var query = _sosMonedaRepository.CreateQuery(input.ShowDeletedItems);

            // The search matches only NombreMoneda, not CodigoMoneda.
            if (!input.Name.IsNullOrWhiteSpace())
                query = query.Where(item => item.NombreMoneda.Contains(input.Name));

            var rowCount = await query.CountAsync();

            var moneda = await query.OrderBy(input.Sorting)
                .PageBy(input)
                .ToListAsync();

            return new PagedResultDto<SosMonedaDto>(rowCount, moneda.MapTo<List<SosMonedaDto>>());
        }

        /// <summary>
        /// Recupera una configuracion de ambito regional por id.
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task RecoverMoneda(EntityDto<long> input)
        {
            // Same recovery pattern: the row is found and saved while the SoftDelete filter is
            // off.
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            {
                var moneda = await _sosMonedaRepository.FirstOrDefaultAsync(input.Id);
                moneda.IsDeleted = false;
                await CurrentUnitOfWork.SaveChangesAsync();
            }
        }
        #endregion

        #region CONFIGURACION DE UMBRAL
        /// <summary>
        /// Crear o actualiza un registro de configuracion de umbral.
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>dto</returns>
        [HttpPost]
        public async Task<SosUmbralDto> CreateOrUpdateUmbral(SosUmbralEditInput input)
        {
            int tenantId = AbpSession.GetTenantId();
            SosUmbral umbral;
            // An insert flushes and returns at once. An update maps the input onto a new SosUmbral
            // and hands it to UpdateAsync, so the mapped fields, including ValorChico,
            // ValorSospechoso and ValorAlto, replace the stored ones.
            if (input.Id == 0)
            {
                umbral = await _sosUmbralRepository.InsertAsync(input.MapTo<SosUmbral>());
                await CurrentUnitOfWork.SaveChangesAsync();
                return umbral.MapTo<SosUmbralDto>();
            }
            else
            {
                umbral = await _sosUmbralRepository.UpdateAsync(input.MapTo<SosUmbral>());
            }


            await CurrentUnitOfWork.SaveChangesAsync();

            return umbral.MapTo<SosUmbralDto>();
        }

        /// <summary>
        /// Elimina un registro de configuracion de umbral por id.
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task DeleteUmbral(EntityDto<long> input)
        {
            // As with the other deletes, RecoverUmbral can undo this by clearing IsDeleted.
            var umbralDto = await _sosUmbralRepository.FirstOrDefaultAsync(input.Id);
            await _sosUmbralRepository.DeleteAsync(umbralDto);

        }

        /// <summary>
        /// Obtener registro de configuracion de umbral por id.
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>dto</returns>
        [HttpGet]
        public async Task<SosUmbralEditInput> GetUmbralForEdit(EntityDto<long> input)
        {
            int tenantId = AbpSession.GetTenantId();
            var datamapper = await _sosUmbralRepository.FirstOrDefaultAsync(input.Id);

            // The result type is SosUmbralEditInput, the same type that CreateOrUpdateUmbral
            // accepts, so a read-then-save round trip sends these eight fields back unchanged.
            return new SosUmbralEditInput
            {
                Id = datamapper.Id,
                ConcepValue = datamapper.ConcepValue,
                ConcepCode = datamapper.ConcepCode,
                Concep = datamapper.Concep,
                ValorChico = datamapper.ValorChico,
                ValorSospechoso = datamapper.ValorSospechoso,
                ValorAlto = datamapper.ValorAlto,
                IsActive = datamapper.IsActive,
            };
        }

        /// <summary>
        /// Obtiene un listado paginado de configuraciones de umbral por el criterio de busqueda.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<PagedResultDto<SosUmbralDto>> GetUmbralesForList(NamePagedSortedAndFilteredWithShowDeletedItemsInputDto input)
        {
            int tenantId = AbpSession.GetTenantId();
            var query = _sosUmbralRepository.CreateQuery(input.ShowDeletedItems);

            // The search matches only Concep; ConcepCode and ConcepValue are not searched.
            if (!input.Name.IsNullOrWhiteSpace())
                query = query.Where(item => item.Concep.Contains(input.Name));

            var rowCount = await query.CountAsync();

            var umbral = await query.OrderBy(input.Sorting)
                .PageBy(input)
                .ToListAsync();

            return new PagedResultDto<SosUmbralDto>(rowCount, umbral.MapTo<List<SosUmbralDto>>());
        }

        /// <summary>
        /// Recupera un registro de configuracion de umbral por id.
        /// </summary>
        /// <param name="input">dto</param>
        /// <returns>void</returns>
        [HttpPost]
        public async Task RecoverUmbral(EntityDto<long> input)
        {
            // Same recovery pattern: the row is found and flushed while the SoftDelete filter is
            // off.
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            {
                var umbr = await _sosUmbralRepository.FirstOrDefaultAsync(input.Id);
                umbr.IsDeleted = false;
                await CurrentUnitOfWork.SaveChangesAsync();
            }
        }

        #endregion

        #region CONFIGURACION PERSONALIZPRA POR EMPRESA

        /// <summary>
        /// Get AperturacionOperacionCuentaPerson For List
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<PagedResultDto<SosAperturacionOperacionCuentaPersonConfigDto>> GetAperturacionOperacionCuentaPersonForList(NamePagedSortedAndFilteredWithShowDeletedItemsInputDto input)
        {
            int tenantId = AbpSession.GetTenantId();
            var query = _sosApertiracionOperacionCuentaPersonConfigRepository.CreateQuery(input.ShowDeletedItems);

            // Name is searched in the three key identifiers and, inside every company config, in
            // the Name or CodigoTipoBase of the person, operation and other parameters. A match in
            // any one of them includes the row.
            if (!input.Name.IsNullOrWhiteSpace())
                query = query.Where(item => item.AperturaAlertConfigKeyIdentifier.Contains(input.Name) ||
                                            item.AperturaAlertObjectIdentifier.Contains(input.Name) ||
                                            item.AperturaMatrixConfigKeyIdentifier.Contains(input.Name) ||
                                            item.CompanyCongigs.Any(item => item.ListPersonConfigParameters.Any(x => x.Name.Contains(input.Name) || x.CodigoTipoBase.Contains(input.Name))) ||
                                            item.CompanyCongigs.Any(item => item.ListOperacionConfigParameters.Any(x => x.Name.Contains(input.Name) || x.CodigoTipoBase.Contains(input.Name))) ||
                                            item.CompanyCongigs.Any(item => item.ListOtherConfigParameters.Any(x => x.Name.Contains(input.Name) || x.CodigoTipoBase.Contains(input.Name))));

            var rowCount = await query.CountAsync();

            var configs = await query.OrderBy(input.Sorting)
                .PageBy(input)
                .ToListAsync();

            // Companies allowed to process rule configurations are loaded once for the whole page.
            // Each company config is then matched to its company by Empresaid, and Empresa is set
            // to null when no company matches.
            var empresas = await _empresaRepository.GetAllListAsync(item => item.IEmpresaCanProcessRuleConfigurations);

            foreach (var item in configs)
            {
                var companyConfigs = item.CompanyCongigs;
                foreach (var companyConfig in companyConfigs)
                {
                    companyConfig.Empresa = empresas.FirstOrDefault(y => y.Id == companyConfig.Empresaid);
                    // CompanyId is Empresaid as text, the same form the edit method returns in
                    // CompanyId.
                    companyConfig.CompanyId = companyConfig.Empresaid.ToString();
                }
            }

            return new PagedResultDto<SosAperturacionOperacionCuentaPersonConfigDto>(
                rowCount, configs.MapTo<List<SosAperturacionOperacionCuentaPersonConfigDto>>());
        }

        /// <summary>
        /// Create Or Update AperturacionOperacionCuentaPerson
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<SosAperturacionOperacionCuentaPersonConfigDto> CreateOrUpdateAperturacionOperacionCuentaPerson(SosAperturacionOperacionCuentaPersonConfigEditInput input)
        {
            int tenantId = AbpSession.GetTenantId();

            SosAperturacionOperacionCuentaPersonConfig data;

            // Id 0 inserts a freshly mapped entity. Any other id passes a freshly mapped entity to
            // InsertOrUpdateAsync, so the whole aggregate comes from the input.
            if (input.Id == 0)
                data = await _sosApertiracionOperacionCuentaPersonConfigRepository.InsertAsync(input.MapTo<SosAperturacionOperacionCuentaPersonConfig>());
            else
                data = await _sosApertiracionOperacionCuentaPersonConfigRepository.InsertOrUpdateAsync(input.MapTo<SosAperturacionOperacionCuentaPersonConfig>());

            // After this flush, data carries the generated Id for a new row, and the returned DTO
            // includes it.
            await CurrentUnitOfWork.SaveChangesAsync();

            return data.MapTo<SosAperturacionOperacionCuentaPersonConfigDto>();
        }

        /// <summary>
        /// Delete AperturacionOperacionCuentaPerson 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task DeleteAperturacionOperacionCuentaPerson(EntityDto<long> input)
        {
            // RecoverAperturacionOperacionCuentaPerson can undo this by clearing IsDeleted.
            var data = await _sosApertiracionOperacionCuentaPersonConfigRepository.FirstOrDefaultAsync(input.Id);
            await _sosApertiracionOperacionCuentaPersonConfigRepository.DeleteAsync(data);
        }

        /// <summary>
        /// Get AperturacionOperacionCuentaPerson For Edit
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<SosAperturacionOperacionCuentaPersonConfigEditDto> GetAperturacionOperacionCuentaPersonForEdit(EntityDto<long> input)
        {
            // An unknown or soft-deleted id leaves aper null, and reading CompanyCongigs below
            // then throws.
            var aper = await _sosApertiracionOperacionCuentaPersonConfigRepository.FirstOrDefaultAsync(input.Id);
            // Only non-deleted companies allowed to process rule configurations are offered. A
            // stored company config for any other company does not appear in the DTO.
            var empresas = await _empresaRepository.GetAllListAsync(item => item.IEmpresaCanProcessRuleConfigurations && !item.IsDeleted);

            // assignedEmpresas is a deferred sequence over CompanyCongigs, so it is enumerated
            // again for each company tested in the Where below.
            var assignedEmpresas = aper.CompanyCongigs.Select(x => x.Empresaid);

            // A null key identifier defaults to AppAplicationSettings.OperacionCuentaPersonKey
            // through ??; an empty string is kept as it is. Each listed company takes its
            // parameter lists from the first stored config with its Empresaid. The last flag is
            // true when any descriptive row's Computer contains DETALLEPARAMETROALERTA.
            return new SosAperturacionOperacionCuentaPersonConfigEditDto
            {
                Id = aper.Id,
                AperturaAlertConfigKeyIdentifier = aper.AperturaAlertConfigKeyIdentifier ?? AppAplicationSettings.OperacionCuentaPersonKey,
                AperturaAlertObjectIdentifier = aper.AperturaAlertObjectIdentifier ?? AppAplicationSettings.OperacionCuentaPersonKey,
                AperturaMatrixConfigKeyIdentifier = aper.AperturaMatrixConfigKeyIdentifier ?? AppAplicationSettings.OperacionCuentaPersonKey,
                CompanyCongigs = empresas.Where(empresa => assignedEmpresas.Contains(empresa.Id)).Select(empresa => new EmpresaCongigsDto
                {
                    Empresa = empresa.MapTo<EmpresaDto>(),
                    ListOperacionConfigParameters = aper.CompanyCongigs.FirstOrDefault(item => item.Empresaid == empresa.Id).ListOperacionConfigParameters,
                    ListPersonConfigParameters = aper.CompanyCongigs.FirstOrDefault(item => item.Empresaid == empresa.Id).ListPersonConfigParameters,
                    ListOtherConfigParameters = aper.CompanyCongigs.FirstOrDefault(item => item.Empresaid == empresa.Id).ListOtherConfigParameters,
                    CompanyId = empresa.Id.ToString()
                }).ToList(),
                AperturaAlertClientObjectTieneCampoConAperturaValor = _descriptiveRepository.GetAll().Any(value => value.Computer.Contains(AppAplicationSettings.DETALLEPARAMETROALERTA))
            };
        }

        /// <summary>
        /// Recover AperturacionOperacionCuentaPerson 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task RecoverAperturacionOperacionCuentaPerson(EntityDto<long> input)
        {
            // Same recovery pattern as the other groups: lookup and flush both run while the
            // SoftDelete filter is disabled.
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
            {
                var aper = await _sosApertiracionOperacionCuentaPersonConfigRepository.FirstOrDefaultAsync(input.Id);
                aper.IsDeleted = false;
                await CurrentUnitOfWork.SaveChangesAsync();
            }
        }
        #endregion

    }
}
