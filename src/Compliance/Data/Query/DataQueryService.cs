namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A query on the platform's stored data, made by a caller (its id) for one tenant.
    /// </summary>
    public class DataQueryService
    {
        public DataQueryService(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public int TenantId { get; set; }
    }
}
