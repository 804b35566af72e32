using System;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// Runs SQL Server statements on a connection, which it opens when first needed (see
    /// SqlServerApi.Operations.cs).
    /// </summary>
    public partial class SqlServerApi : IDisposable
    {
        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
