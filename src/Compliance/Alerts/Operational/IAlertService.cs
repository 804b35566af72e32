/*
 * Declares what AlertService does: updating an operational alert's opinion, authorizing an
 * operation's alerts, and reading an alert's Clob.
 */
using System.Threading.Tasks;

namespace Peltafen.Compliance.Alerts.Operational
{
    public interface IAlertService
    {
        Task<OperationalAlert> GetOperationalAlertAndUpdateOpinionAsync(string operationalAlertId, string opinion);

        Task<Alert> AuthorizeOperationalAlertAsync(AlertOriginOperation originOperation);

        Task<string> GetAlertClobAsync(string alertId);
    }
}
