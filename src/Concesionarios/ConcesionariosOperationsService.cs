/*
 * Supplies the operations service for the CONCESIONARIOS business. Deleting an operation here
 * writes one row to the deletion table, recording the operation id, the user who deleted it and
 * the time.
 */
using System;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Cva;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    public class ConcesionariosOperationsService : OperationsServiceBase
    {
        public override SosBusinesses Business { get { return SosBusinesses.CONCESIONARIOS; } }

        public ConcesionariosOperationsService() { }

        public override void CopyOperationToDeletionTable(SqlServerApi dbapi, string operationId, long userId, DateTime timestamp)
        {
            string insertToRemoved = CvaDataModel.InsertQueryDeletedOperation();
            // The three parameters are passed as name/value pairs, and the scalar result is
            // discarded.
            dbapi.NQueryExecuteScalar(insertToRemoved, "OPERACION_ID", operationId, "UsuarioId", userId, "FechaBaja", timestamp);
        }


    }
}
