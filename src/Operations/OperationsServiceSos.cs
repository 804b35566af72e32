namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// Operations service for the Cambio business; all behaviour is OperationsServiceBase's.
    /// </summary>
    public class OperationsServiceSos : OperationsServiceBase
    {
        public override SosBusinesses Business => SosBusinesses.Cambio;
    }
}
