/*
 * Gives the Alyc business to the shared operations service base: it reports SosBusinesses.Alyc as
 * its business, and its copy to the deletion table takes no action.
 */
using System;
using System.Data.Common;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public class AlycOperationsService : OperationsServiceBase
    {
        public override SosBusinesses Business { get { return SosBusinesses.Alyc; } }

        public override void CopyOperationToDeletionTable(SqlServerApi dbapi, 
            string operationId, long userId, DateTime timestamp)
        {
        }
    }
}
