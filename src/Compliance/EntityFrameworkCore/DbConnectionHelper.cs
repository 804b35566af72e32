using System.Data.Common;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    public static class DbConnectionHelper
    {
        /// <summary>
        /// The connection of the unit of work's compliance database.
        /// </summary>
        public static DbConnection GetDbConnection(IActiveUnitOfWork unitOfWork) => unitOfWork.GetDbContext<ComplianceDbContext>().Database.GetDbConnection();
    }
}
