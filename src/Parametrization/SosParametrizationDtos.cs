/*
 * Carries data between the parametrization screens and five configured entities: accumulator
 * configurations, capture configurations, currencies, thresholds and account-opening
 * configurations. ABP's AutoMapper copies the edit inputs marked AutoMapTo onto their entity,
 * matching properties by name, and fills the DTOs marked AutoMapFrom from the entity for lists and
 * reads. The unmarked edit DTOs are built for an edit screen and add the option lists that screen
 * offers, such as rules, matrices, companies and countries. Because mapping goes by name, a
 * property present on only one side is not copied.
 */
using System.Collections.Generic;
using Abp;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Peltafen.Compliance.Alerts.Parametrization;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Dto;
using Peltafen.Compliance.Parameterization.Geo;
using Peltafen.Compliance.RiskMatrix.Parametrization;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// Mapped onto SosAcumulatorConfiguration; EntityDto&lt;long&gt; contributes the Id property.
    /// </summary>
    [AutoMapTo(typeof(SosAcumulatorConfiguration))]
    public class SosAcumulatorConfigurationEditInput : EntityDto<long>
    {
        public string Name { get; set; }

        public bool IsActive { get; set; }

        public string Acumulator { get; set; }

        public string AcumulatorBusinessLayerConfiguration { get; set; }

        public string CaptureIdentifier { get; set; }

        public string ImportJobIdentifier { get; set; }

        public string RuleConfigurationForProcessIdentifier { get; set; }

        public string AcumuladorIdentifierForPostProcessing { get; set; }

        public bool PublicarEnPortalUsuario { get; set; }

        public bool UseCongruenceSchemaForOurApplicationEngine { get; set; }

        public bool NotifyUpdatesByEmail { get; set; }

        public bool UseInDataCapture { get; set; }

        public bool UseInDataImport { get; set; }

        public bool UsePostProcessButton { get; set; }

        public bool UseDataViewResult { get; set; }

        public bool UseMasterWithOutDetail { get; set; }

        public bool UseBackgroundJobForPostProcessing { get; set; }

        public bool UseSosWorkProcessControl { get; set; }
    }

    /// <summary>
    /// Filled from SosAcumulatorConfiguration by property name; a property the entity lacks stays
    /// at its default.
    /// </summary>
    [AutoMapFrom(typeof(SosAcumulatorConfiguration))]
    public class SosAcumulatorConfigurationDto : EntityDto<long>
    {
        public string Name { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string Acumulator { get; set; }

        public string CaptureIdentifier { get; set; }

        /// <summary>
        /// The capture profile's key and first business rule key.
        /// </summary>
        public string CaptureIdentifierValue { get; set; }

        public string ImportJobIdentifier { get; set; }

        public string ImportJobIdentifierValue { get; set; }
    }

    /// <summary>
    /// Carries no mapping attribute. Its keys carry the Acumulator prefix (AcumulatorId,
    /// AcumulatorCaptureIdentifier, AcumulatorImportJobIdentifier), so a name-based mapping to
    /// SosAcumulatorConfigurationEditInput would not carry them over.
    /// </summary>
    public class SosAcumulatorConfigurationEditDto
    {
        public long AcumulatorId { get; set; }

        public string Acumulator { get; set; }

        public string AcumulatorBusinessLayerConfiguration { get; set; }

        public string AcumulatorCaptureIdentifier { get; set; }

        public string AcumulatorImportJobIdentifier { get; set; }

        public string RuleConfigurationForProcessIdentifier { get; set; }

        public string AcumuladorIdentifierForPostProcessing { get; set; }

        public bool PublicarEnPortalUsuario { get; set; }

        public bool UseCongruenceSchemaForOurApplicationEngine { get; set; }

        public bool NotifyUpdatesByEmail { get; set; }

        public bool UseInDataCapture { get; set; }

        public bool UseInDataImport { get; set; }

        public bool UsePostProcessButton { get; set; }

        public bool UseDataViewResult { get; set; }

        public bool UseMasterWithOutDetail { get; set; }

        public bool UseBackgroundJobForPostProcessing { get; set; }

        public bool UseSosWorkProcessControl { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// PlataformFeatures and the lists after it are choices and metadata for the edit screen,
        /// with no counterpart on SosAcumulatorConfigurationEditInput.
        /// </summary>
        public PlataformFeaturesDto PlataformFeatures { get; set; }

        public List<string> AcumuladorColumnClasses { get; set; }

        public List<Descriptive> Functionalities { get; set; }

        public List<ImportConfiguration> ImportConfigList { get; set; }

        public List<RuleConfiguration> RuleConfigurations { get; set; }

        public List<MatrixConfiguration> MatrixConfigsIdentifierList { get; set; }

        public List<Empresa> Empresas { get; set; }

        public List<EntityColumnMetadata> ColumnsForFilterByEntity { get; set; }

        public List<EntityColumnMetadata> ColumnsForFilterTable { get; set; }
    }

    /// <summary>
    /// Mapped onto SosCaptureConfiguration. It has neither ImportConfigurationList nor
    /// ConfigurationProfilesKeyIdentifierValue, so mapping it never sets the import configurations.
    /// </summary>
    [AutoMapTo(typeof(SosCaptureConfiguration))]
    public class SosCaptureConfigurationEditInput : EntityDto<long>
    {
        /// <summary>
        /// Copied onto the entity's TenantId, the value that ABP's tenant filter uses.
        /// </summary>
        public int TenantId { get; set; }

        public string CaptureName { get; set; }

        public string DescriptionOfTheScope { get; set; }

        public int ContextTypeId { get; set; }

        public bool EsArchivoLocal { get; set; }

        public string WindowsFormsConnectionString { get; set; }

        public string Servidor { get; set; }

        public bool UseMasterWithOutDetail { get; set; }

        public string PostProcessingIdentifier { get; set; }

        public string DatabaseName { get; set; }

        public string DatabaseUser { get; set; }

        public string Password { get; set; }

        public string ConfigurationProfilesKeyIdentifier { get; set; }

        public string CaptureIdentifierDescription { get; set; }

        public string RuleConfigurationLoadIdentifier { get; set; }

        public string RuleConfigurationLoadIdentifierDescription { get; set; }

        public string JobId { get; set; }

        public string CaptureBusinessLayerConfiguration { get; set; }

        public bool UseInformationManagementService { get; set; }

        public bool UseMatrixForCaptureLoadIdentifier { get; set; }

        public string RequestSignatureLoadIdentifier { get; set; }

        public string RequestSignatureLoadIdentifierDescription { get; set; }

        public bool UseTransactionalProcess { get; set; }

        public bool UseSpecificRowProcess { get; set; }

        public bool UseCaptureWithProcessByJob { get; set; }

        public bool ViewWithoutCloudUIConfigurations { get; set; }
    }

    /// <summary>
    /// Built for the capture edit screen. It holds the import configurations in the short
    /// SosCaptureConfigurationImportCnfgDto form and adds rule and matrix configurations to choose
    /// from, but it has no TenantId, ContextTypeId or EsArchivoLocal.
    /// </summary>
    public class SosCaptureConfigurationEditDto : EntityDto<long>
    {
        public string CaptureName { get; set; }

        public string DescriptionOfTheScope { get; set; }

        public string WindowsFormsConnectionString { get; set; }

        public string Servidor { get; set; }

        public bool UseMasterWithOutDetail { get; set; }

        public string PostProcessingIdentifier { get; set; }

        public string DatabaseName { get; set; }

        public string DatabaseUser { get; set; }

        public string Password { get; set; }

        public string ConfigurationProfilesKeyIdentifier { get; set; }

        /// <summary>
        /// The chosen capture profile as an object, next to its string key in
        /// ConfigurationProfilesKeyIdentifier.
        /// </summary>
        public CaptureProfileIdentifier SelectedCaptureKeyIdentifier { get; set; }

        public string CaptureIdentifierDescription { get; set; }

        public string RuleConfigurationLoadIdentifier { get; set; }

        public string RuleConfigurationLoadIdentifierDescription { get; set; }

        public List<SosCaptureConfigurationImportCnfgDto> ImportConfigurationList { get; set; }

        public string JobId { get; set; }

        public string CaptureBusinessLayerConfiguration { get; set; }

        public bool UseInformationManagementService { get; set; }

        public bool UseMatrixForCaptureLoadIdentifier { get; set; }

        public RuleConfiguration[] RuleConfigurationsList { get; set; }

        public MatrixConfiguration[] MatrixConfigsIdentifierList { get; set; }

        public string RequestSignatureLoadIdentifier { get; set; }

        public string RequestSignatureLoadIdentifierDescription { get; set; }

        public bool UseTransactionalProcess { get; set; }

        public bool UseSpecificRowProcess { get; set; }

        public bool UseCaptureWithProcessByJob { get; set; }

        public bool ViewWithoutCloudUIConfigurations { get; set; }
    }

    /// <summary>
    /// Short form of one import configuration for the edit screen: its id, code and name, without
    /// the entity.
    /// </summary>
    public class SosCaptureConfigurationImportCnfgDto
    {
        public long ImportConfigurationId { get; set; }

        public string IdentificationCode { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The business entity type of the rows, with its display name.
        /// </summary>
        public NameValue SelectedItem { get; set; }
    }

    /// <summary>
    /// Filled from SosCaptureConfiguration for lists; ImportConfigurationList receives the entities
    /// themselves, which the entity's AutoInclude has already loaded.
    /// </summary>
    [AutoMapFrom(typeof(SosCaptureConfiguration))]
    public class SosCaptureConfigurationDto : EntityDto<long>
    {
        public string CaptureName { get; set; }

        public string CaptureIdentifierDescription { get; set; }

        /// <summary>
        /// The ConfigurationProfilesKeyIdentifierValue property below maps from the entity property
        /// of the same name, which is not stored, so it is null unless that property was set on the
        /// entity before mapping.
        /// </summary>
        public string ConfigurationProfilesKeyIdentifier { get; set; }

        /// <summary>
        /// The capture profile's key and first business rule key.
        /// </summary>
        public string ConfigurationProfilesKeyIdentifierValue { get; set; }

        public List<ImportConfiguration> ImportConfigurationList { get; set; }

        public string JobId { get; set; }

        public bool UseCaptureWithProcessByJob { get; set; }

        public bool UseTransactionalProcess { get; set; }

        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Tied to no entity: it pairs a business process with its value and flags whether Excel files
    /// exist for its captures.
    /// </summary>
    public class SosCaptureLaunchBusinessProcessOnlyDto
    {
        public bool HasBusinessProcessCapturesExcelFiles { get; set; }

        public string BusinessProcess { get; set; }

        public string BusinessProcessValue { get; set; }
    }

    /// <summary>
    /// Mapped onto SosMoneda. The country arrives as PaisIdentifier, a string wrapper, and not as
    /// the CountryId that SosMonedaDto reads, so matching by name alone does not fill it.
    /// </summary>
    [AutoMapTo(typeof(SosMoneda))]
    public class SosMonedaEditInput : EntityDto<long>
    {
        public string CodigoMoneda { get; set; }

        public string NombreMoneda { get; set; }

        public decimal CotizacionMoneda { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// The country: Identifier is its id.
        /// </summary>
        public IdentifierDto PaisIdentifier { get; set; }
    }

    /// <summary>
    /// Wraps a single string; in SosMonedaEditInput it holds the country id as text.
    /// </summary>
    public class IdentifierDto
    {
        public string Identifier { get; set; }
    }

    /// <summary>
    /// Filled from SosMoneda; CountryId is null when the currency has no country.
    /// </summary>
    [AutoMapFrom(typeof(SosMoneda))]
    public class SosMonedaDto : EntityDto<long>
    {
        public string CodigoMoneda { get; set; }

        public string NombreMoneda { get; set; }

        public decimal CotizacionMoneda { get; set; }

        public bool IsActive { get; set; }

        public long? CountryId { get; set; }

        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Built for the currency edit screen: Paises lists the countries to choose from and
    /// PaisIdentifier names the chosen one.
    /// </summary>
    public class SosMonedaEditDto : EntityDto<long>
    {
        public string CodigoMoneda { get; set; }

        public string NombreMoneda { get; set; }

        public decimal CotizacionMoneda { get; set; }

        public bool IsActive { get; set; }

        public List<Country> Paises { get; set; }

        /// <summary>
        /// The country's id (Name) and identification (Value).
        /// </summary>
        public NameValue PaisIdentifier { get; set; }
    }

    /// <summary>
    /// Mapped onto SosUmbral; the three decimal values are separate levels for the concept, and
    /// nothing in these classes keeps them in any order.
    /// </summary>
    [AutoMapTo(typeof(SosUmbral))]
    public class SosUmbralEditInput : EntityDto<long>
    {
        public string Concep { get; set; }

        public string ConcepCode { get; set; }

        public string ConcepValue { get; set; }

        public decimal ValorChico { get; set; }

        public decimal ValorSospechoso { get; set; }

        public decimal ValorAlto { get; set; }

        public bool IsActive { get; set; }
    }

    /// <summary>
    /// Filled from SosUmbral, with IsDeleted added for lists.
    /// </summary>
    [AutoMapFrom(typeof(SosUmbral))]
    public class SosUmbralDto : EntityDto<long>
    {
        public string Concep { get; set; }

        public string ConcepCode { get; set; }

        public string ConcepValue { get; set; }

        public decimal ValorChico { get; set; }

        public decimal ValorSospechoso { get; set; }

        public decimal ValorAlto { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Mapped onto SosAperturacionOperacionCuentaPersonConfig; unlike the two forms below, it takes
    /// the company configurations as SosAperturacionEmpresaConfig entities.
    /// </summary>
    [AutoMapTo(typeof(SosAperturacionOperacionCuentaPersonConfig))]
    public class SosAperturacionOperacionCuentaPersonConfigEditInput : EntityDto<long>
    {
        public string AperturaAlertConfigKeyIdentifier { get; set; }

        public string AperturaAlertObjectIdentifier { get; set; }

        public string AperturaMatrixConfigKeyIdentifier { get; set; }

        public List<SosAperturacionEmpresaConfig> CompanyCongigs { get; set; }
    }

    /// <summary>
    /// Filled from the entity; each company configuration becomes an EmpresaCongigsDto, which is
    /// itself marked AutoMapFrom SosAperturacionEmpresaConfig.
    /// </summary>
    [AutoMapFrom(typeof(SosAperturacionOperacionCuentaPersonConfig))]
    public class SosAperturacionOperacionCuentaPersonConfigDto : EntityDto<long>
    {
        public string AperturaAlertConfigKeyIdentifier { get; set; }

        public string AperturaAlertObjectIdentifier { get; set; }

        public string AperturaMatrixConfigKeyIdentifier { get; set; }

        public List<EmpresaCongigsDto> CompanyCongigs { get; set; }

        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Built for the opening edit screen; only this form carries the
    /// AperturaAlertClientObjectTieneCampoConAperturaValor flag.
    /// </summary>
    public class SosAperturacionOperacionCuentaPersonConfigEditDto : EntityDto<long>
    {
        public string AperturaAlertConfigKeyIdentifier { get; set; }

        public string AperturaAlertObjectIdentifier { get; set; }

        public string AperturaMatrixConfigKeyIdentifier { get; set; }

        public List<EmpresaCongigsDto> CompanyCongigs { get; set; }

        /// <summary>
        /// Whether some descriptive details an alert parameter (DETALLEPARAMETROALERTA).
        /// </summary>
        public bool AperturaAlertClientObjectTieneCampoConAperturaValor { get; set; }
    }

    /// <summary>
    /// Filled from SosAperturacionEmpresaConfig, with the parameters split into person, operation
    /// and other lists.
    /// </summary>
    [AutoMapFrom(typeof(SosAperturacionEmpresaConfig))]
    public class EmpresaCongigsDto
    {
        /// <summary>
        /// The company as a DTO, while CompanyId holds its id as a string.
        /// </summary>
        public EmpresaDto Empresa { get; set; }

        public string CompanyId { get; set; }

        public List<SosAperturacionConfigParameter> ListPersonConfigParameters { get; set; }

        public List<SosAperturacionConfigParameter> ListOperacionConfigParameters { get; set; }

        public List<SosAperturacionConfigParameter> ListOtherConfigParameters { get; set; }
    }
}
