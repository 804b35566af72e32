using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Represents the first business process executed after an operation is registered.
    /// </summary>
    /// <remarks>
    /// This is an abstract definition
    /// </remarks>
    public interface ISosOperacionBusinessProcess0
    {
        /// <summary>
        /// The alert configurations arrive serialized; businessRules1 tells whether the later
        /// business-rule pass applies.
        /// </summary>
        void ExecuteBusinessRulesForNewOperation(SqlServerApi dbapi, 
            SosCaptureBusinessRulesProcessControl brpc, string serializedAlertConfigurations, 
            bool businessRules1);
    }
}
