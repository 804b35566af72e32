namespace Peltafen.Compliance.Data
{
    public static class DbHelper
    {
        /// <summary>
        /// The schema of the tenant's tables: tenants share the database's main schema, their rows
        /// told apart by TenantId.
        /// </summary>
        public static string PreapareSchema(int tenantId) => "main";
    }
}
