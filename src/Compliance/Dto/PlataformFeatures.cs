using System.Collections.Generic;
using Abp.AutoMapper;

namespace Peltafen.Compliance.Dto
{
    /// <summary>
    /// What the client application offers for a configuration: the permissions it checks, the
    /// column renderers of its tables and its feature flags.
    /// </summary>
    public class PlataformClientFeatures
    {
        public List<PermissionGrantedValidation> PermissionsGrantedValidation { get; set; } = new List<PermissionGrantedValidation>();

        public List<PlataformFeatures> ListColumnsRenderersForAcumulatorTable { get; set; } = new List<PlataformFeatures>();

        public int NoEntidades { get; set; }

        public bool LiquidarMensajeSWIFT { get; set; }

        public bool UseListadoClasesDeColumnas { get; set; }

        public bool UseSucursales { get; set; }

        public bool UseOficinaCumplimienoOrigenDestino { get; set; }

        public bool UseAgenciaAduanaOrigenDestino { get; set; }

        public bool UsePaisOrigenDestino { get; set; }

        public bool UseSucursalesOrigenDestino { get; set; }

        public bool UseAlgorithmResultScheduler { get; set; }

        public bool PostDataCaptureBuild { get; set; }

        public bool PostDataCaptureErrorPartsBuild { get; set; }

        public bool ViewConfigurationUserInterface { get; set; }
    }

    [AutoMapFrom(typeof(PlataformClientFeatures))]
    public class PlataformFeaturesDto : PlataformClientFeatures
    {
    }

    /// <summary>
    /// A permission the client checks before it offers an entity.
    /// </summary>
    public class PermissionGrantedValidation
    {
        public string EntityKeyIdentifier { get; set; }

        public string PermissionName { get; set; }
    }

    /// <summary>
    /// The column renderers of an entity type.
    /// </summary>
    public class PlataformFeatures
    {
        public string EntityTypeIdentifier { get; set; }

        public List<ColumnFeatures> ColumnNamesRenderers { get; set; } = new List<ColumnFeatures>();
    }

    /// <summary>
    /// A column of an entity: its name and the class (CLR type name) of its values.
    /// </summary>
    public class EntityColumnMetadata
    {
        public string EntityKey { get; set; }

        public string Name { get; set; }

        public string ColumnClass { get; set; }
    }

    /// <summary>
    /// How the client renders a column.
    /// </summary>
    public class ColumnFeatures : EntityColumnMetadata
    {
        public ColumnFeatures()
        {
        }

        public ColumnFeatures(EntityColumnMetadata column)
        {
            EntityKey = column.EntityKey;
            Name = column.Name;
            ColumnClass = column.ColumnClass;
        }
    }
}
