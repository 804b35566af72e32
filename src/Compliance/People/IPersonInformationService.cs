using System.Threading.Tasks;
using Peltafen.Compliance.Data.InfoServices;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// Gives sections of information about a person of a tenant.
    /// </summary>
    public interface IPersonInformationService
    {
        Task<InfoServiceResultSet> GetPersonInformationAsync(int tenantId, long personId);
    }
}
