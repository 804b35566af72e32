namespace Peltafen.Compliance.Alerts.Operational
{
    /// <summary>
    /// How the operational alerts of an operation are authorized.
    /// </summary>
    public class AlertOriginOperation
    {
        public string OriginOperationId { get; set; }

        public string Opinion { get; set; }

        public string RuleCode { get; set; }

        public string AlertType { get; set; }

        public bool InvolveInStatistics { get; set; }

        /// <summary>
        /// SI or NO.
        /// </summary>
        public string InvolveInWarning { get; set; }

        public string SeFileCode { get; set; }

        public long? SeInformationResultId { get; set; }
    }
}
