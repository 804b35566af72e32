using System.Collections.Generic;
using System.Linq;
using Abp.AutoMapper;
using Abp.Dependency;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Peltafen.Compliance.Dto;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// The business layer's configurations of accumulators and capture processes, by name, as the
    /// host's configuration lists them (section SosBusinessLayer: Acumuladores and Capturas).
    /// </summary>
    public class SosAcumulatorBusinessLayer : ITransientDependency
    {
        public IConfiguration Configuration { get; set; }

        /// <summary>
        /// The accumulator's configuration, or null when it has none.
        /// </summary>
        public SosAcumulatorBusinessLayerConfiguration GetAcumulatorConfiguration(string acumulator) =>
            Configuration?.GetSection($"SosBusinessLayer:Acumuladores:{acumulator}").Get<SosAcumulatorBusinessLayerConfiguration>();

        /// <summary>
        /// The capture process's configuration as JSON, or null when it has none.
        /// </summary>
        public string GetConfigurationCaptureProcess(string captureName)
        {
            var section = Configuration?.GetSection($"SosBusinessLayer:Capturas:{captureName}");
            return section != null && section.Exists()
                ? JsonConvert.SerializeObject(section.AsEnumerable(true).Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value))
                : null;
        }
    }

    /// <summary>
    /// An accumulator's business-layer configuration; stored as its JSON.
    /// </summary>
    public class SosAcumulatorBusinessLayerConfiguration
    {
        public bool UseIndividualAndCompanyAcounting { get; set; }

        /// <summary>
        /// The accumulator table's columns and whether each filters by company or on screen.
        /// </summary>
        public List<AcumuladorColumn> AcumuladorColumns { get; set; } = new List<AcumuladorColumn>();

        public bool? UseSucursalesByEmpresa { get; set; }

        public bool? UsedPaisOrigenDestino { get; set; }

        public bool? UsedSucursalOrigenDestino { get; set; }

        public bool? UsedOficialCumplimientoOrigenDestino { get; set; }

        public bool? UsedAgenciaAduanaOrigenDestino { get; set; }

        public bool? UsedSWIFTMsgOrigenDestino { get; set; }

        public bool? spValidateDataBeforeBuildedListDynamicForTable { get; set; }

        public bool? spValidateDataAfterBuildedListDynamicForTable { get; set; }

        public bool? spValidateDataBeforeUpdateIndicatorInMasterParent { get; set; }

        public bool? ViewWithoutCloudUIConfigurations { get; set; }

        public static implicit operator string(SosAcumulatorBusinessLayerConfiguration configuration) =>
            configuration == null ? null : JsonConvert.SerializeObject(configuration);
    }

    [AutoMapTo(typeof(EntityColumnMetadata))]
    public class AcumuladorColumn : EntityColumnMetadata
    {
        public bool ApplyFilterByEmpresa { get; set; }

        public bool ApplyFilterByPantalla { get; set; }
    }
}
