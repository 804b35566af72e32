/*
 * Ties the shared operations service base to the banking business.
 */
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Banking
{
    public class BankingOperationsService : OperationsServiceBase
    {
        public override SosBusinesses Business => SosBusinesses.Banking;
    }
}
