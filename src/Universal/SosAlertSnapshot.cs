using System;
using System.Collections.Generic;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// What an alert looked like when it was raised.
    /// </summary>
    public class SosAlertSnapshot
    {
        public long AlertId { get; set; }

        public DateTime SnapshotTime { get; set; }

        public Dictionary<string, string> Values { get; set; }
    }

    /// <summary>
    /// The stored snapshot of an alert, as JSON.
    /// </summary>
    public class SosAlertSnapshotStore : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public long AlertId { get; set; }

        public string Snapshot { get; set; }
    }
}
