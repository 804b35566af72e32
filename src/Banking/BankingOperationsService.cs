using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;

using Operation = Peltafen.Compliance.SosModule.Treasury.SosTesoreriaOperacion;

namespace Peltafen.Compliance.SosModule.Banking
{
    /// <summary>
    /// Operations service for the banking business.
    /// </summary>
    public class BankingOperationsService : OperationsServiceBase
    {
        public override SosBusinesses Business => SosBusinesses.Banking;
    }
}
