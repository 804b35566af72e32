/*
 * Updates and authorizes the current tenant's operational alerts and keeps one alert per origin
 * operation. The opinion update only changes the tracked entity, and the unit of work saves it.
 * Authorization marks every operational alert of the operation. It then finds the alert whose
 * nested operation id matches, or inserts one. Given values are merged into the alert's rule code,
 * type and JSON Clob, and the changes are saved at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// The current tenant's operational alerts and alerts.
    /// </summary>
    public class AlertService : IAlertService, ITransientDependency
    {
        private readonly IRepository<OperationalAlert, string> _operationalAlertRepository;
        private readonly IRepository<Alert, string> _alertRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public AlertService(IRepository<OperationalAlert, string> operationalAlertRepository, IRepository<Alert, string> alertRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _operationalAlertRepository = operationalAlertRepository;
            _alertRepository = alertRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public async Task<OperationalAlert> GetOperationalAlertAndUpdateOpinionAsync(string operationalAlertId, string opinion)
        {
            // GetAsync throws when no operational alert has the id.
            var operational = await _operationalAlertRepository.GetAsync(operationalAlertId);
            operational.Opinion = opinion;
            return operational;
        }

        /// <summary>
        /// Authorizes the operational alerts of the origin operation as it says and returns the
        /// operation's alert (made the first time), which keeps the authorization as its Clob.
        /// An existing alert keeps its rule code, type and Clob values where the call gives none.
        /// </summary>
        public async Task<Alert> AuthorizeOperationalAlertAsync(AlertOriginOperation originOperation)
        {
            // Every operational alert of the operation takes the call's opinion and flags. When
            // there are none, the alert is still found or created.
            foreach (var operational in await _operationalAlertRepository.GetAllListAsync(a => a.OperationId == originOperation.OriginOperationId))
            {
                operational.Authorized = true;
                operational.Opinion = originOperation.Opinion;
                operational.InvolveInStatistics = originOperation.InvolveInStatistics;
                operational.InvolveInWarning = originOperation.InvolveInWarning;
            }
            // Matches through the alert's nested ViolatedRuleInfo.OperationHierarchy.Operation.Id.
            var alert = await _alertRepository.FirstOrDefaultAsync(a => a.ViolatedRuleInfo.OperationHierarchy.Operation.Id == originOperation.OriginOperationId);
            if (alert == null)
            {
                // New ids are GUIDs in "N" form, which is 32 hex digits without hyphens. The whole
                // origin operation becomes the Clob.
                alert = await _alertRepository.InsertAsync(new Alert
                {
                    Id = Guid.NewGuid().ToString("N"),
                    ViolatedRuleInfo = new ViolatedRuleInfo
                    {
                        RuleCode = originOperation.RuleCode,
                        AlertType = originOperation.AlertType,
                        OperationHierarchy = new OperationHierarchy { Operation = new AlertOperation { Id = originOperation.OriginOperationId } }
                    },
                    Clob = JsonConvert.SerializeObject(originOperation)
                });
            }
            else
            {
                if (!String.IsNullOrEmpty(originOperation.RuleCode))
                    alert.ViolatedRuleInfo.RuleCode = originOperation.RuleCode;
                if (!String.IsNullOrEmpty(originOperation.AlertType))
                    alert.ViolatedRuleInfo.AlertType = originOperation.AlertType;
                // A stored Clob is parsed only when it starts with "{" after leading whitespace.
                // Otherwise the merge starts from an empty object and the old text is replaced.
                var clob = alert.Clob?.TrimStart().StartsWith("{") == true ? JObject.Parse(alert.Clob) : new JObject();
                // Only null or empty given values leave stored ones alone. Example: stored
                // {"Opinion":"a","RuleCode":"R"} merged with Opinion "b" and RuleCode "" gives
                // {"Opinion":"b","RuleCode":"R"}. Booleans are never empty, so they always
                // overwrite.
                foreach (var given in JObject.FromObject(originOperation).Properties().Where(p => p.Value.Type != JTokenType.Null && p.Value.ToString() != ""))
                    clob[given.Name] = given.Value;
                alert.Clob = clob.ToString(Formatting.None);
            }
            // Saves now so the operational alerts and a newly inserted alert are stored before the
            // alert is returned.
            await _unitOfWorkManager.Current.SaveChangesAsync();
            return alert;
        }

        /// <summary>
        /// Throws when no alert has the id.
        /// </summary>
        public async Task<string> GetAlertClobAsync(string alertId) => (await _alertRepository.GetAsync(alertId)).Clob;
    }
}
