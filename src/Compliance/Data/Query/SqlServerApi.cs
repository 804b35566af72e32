namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// The platform's SQL Server access. Smallest version, so that IAcumulatorService compiles; the
    /// capture issue writes the whole class.
    /// </summary>
    public partial class SqlServerApi
    {
    }
}
