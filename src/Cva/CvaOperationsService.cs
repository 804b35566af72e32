/*
 * Supplies the operations service for the CVA business. Deleting an operation copies it to the
 * deletion table through a prepared insert.
 */
using System;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Cva
{
    public class CvaOperationsService : OperationsServiceBase
    {
        public override SosBusinesses Business { get { return SosBusinesses.CVA; } }

        public CvaOperationsService() { }

        public override void CopyOperationToDeletionTable(SqlServerApi dbapi, string operationId, long userId, DateTime timestamp)
        {
            string insertToRemoved = CvaDataModel.InsertQueryDeletedOperation();
            // The insert takes the operation id, the deleting user and the deletion time as named
            // parameters, and the scalar result is discarded.
            dbapi.NQueryExecuteScalar(insertToRemoved, "OPERACION_ID", operationId, "UsuarioId", userId, "FechaBaja", timestamp);
        }

    }
}
