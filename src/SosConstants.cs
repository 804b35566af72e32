using System.Collections.Generic;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule
{
    public static class SosConstants
    {
        public const string SosModuleName = "Sos";

        /// <summary>
        /// Where the module's jobs post back: the parametrization's web API.
        /// </summary>
        public const string ApiNameControllerPath = "/api/services/app/SosParametrization";

        /// <summary>
        /// The profile definitions of the module's configurations: per entity, the permissions its
        /// client checks (FilterOrder holds the permission name; the words acumulador, captura and
        /// importacion say what it guards) and, under "ColumnasDocumento", the entities whose
        /// columns it renders.
        /// </summary>
        public static readonly List<ProfileConfigDefinition> ProfileConfigDefinitions = new List<ProfileConfigDefinition>
        {
            new ProfileConfigDefinition(nameof(SosAcumulatorConfiguration), null,
                new ProfileConfigDefinition(nameof(SosAcumulatorConfiguration), "Sos.Tenant.Acumulador"),
                new ProfileConfigDefinition(nameof(SosCaptureConfiguration), "Sos.Tenant.Captura"),
                new ProfileConfigDefinition("ImportConfiguration", "Sos.Tenant.Importacion"),
                new ProfileConfigDefinition(nameof(SosAcumulator), "Sos.Tenant.ColumnasDocumento"))
        };
    }

    /// <summary>
    /// A profile definition: its entity (Functionality.EntityKey), its filter order and the
    /// definitions under it.
    /// </summary>
    public class ProfileConfigDefinition
    {
        public ProfileConfigDefinition(string entityKey, string filterOrder, params ProfileConfigDefinition[] descriptionvalues)
        {
            Functionality = new Functionality { EntityKey = entityKey, FilterOrder = filterOrder };
            Descriptionvalues = new List<ProfileConfigDefinition>(descriptionvalues);
        }

        public Functionality Functionality { get; }

        public string FilterOrder => Functionality.FilterOrder;

        public List<ProfileConfigDefinition> Descriptionvalues { get; }
    }

    /// <summary>
    /// The value provider of the thresholds (SosUmbral).
    /// </summary>
    public static class SosUmbralMetadata
    {
        public const string ProviderName = "SosUmbral";
    }
}
