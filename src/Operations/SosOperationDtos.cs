using System;
using Abp.Application.Services.Dto;
using Peltafen.Compliance.Data.Query;

namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// Which operations of a business to preview or delete. The person and type criteria keep
    /// the operations that have those values.
    /// </summary>
    public class SosOperationFilter : PagedResultRequestDto
    {
        public string Business { get; set; }

        public DateRangeFilter OperationDate { get; set; }

        public string De { get; set; }

        public string DeType { get; set; }

        public string DeSubType { get; set; }

        public string For { get; set; }

        public string ForType { get; set; }

        public string ForSubType { get; set; }

        /// <summary>
        /// Codes of the alerts the operations must have.
        /// </summary>
        public string[] AlertCode { get; set; }

        public bool IncludeTransactionInSurveilance { get; set; }

        /// <summary>
        /// Operations recorded in the last days are kept.
        /// </summary>
        public int KeepDaysBeforeDelete { get; set; }

        public SosOperationSorting Sorting { get; set; } = new SosOperationSorting();
    }

    /// <summary>
    /// Left: the column (Date, OperationNro or Amount); Right: asc or desc.
    /// </summary>
    public class SosOperationSorting
    {
        public string Left { get; set; }

        public string Right { get; set; }
    }

    /// <summary>
    /// The first and last months that have operations; null when there are none.
    /// </summary>
    public class SosOperationFilterOptions
    {
        public DateTime? FirstMonth { get; set; }

        public DateTime? LastMonth { get; set; }
    }

    public class SosOperationListView
    {
        public string Id { get; set; }
        public string OperationNro { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string De { get; set; }
        public string DeType { get; set; }
        public string DeSubType { get; set; }
        public string For { get; set; }
        public string ForType { get; set; }
        public string ForSubType { get; set; }
        public bool IncludeTransactionInSurveilance { get; set; }
        public DateTime RecordedDate { get; set; }
        public string AlertId { get; set; }
    }

    public class SosOperationsDeleteViewModel
    {
        public bool CanDeleteNewOperations { get; set; }
        public bool CanDeleteForCambio { get; set; }
        public bool CanDeleteForPsp { get; set; }
        public bool CanDeleteForSpot { get; set; }
        public bool CanDeleteForSimulador { get; set; }
    }

    public class SosMarkAlertAsUnusualInput
    {
        public string OperationalAlertId { get; set; }

        public string Opinion { get; set; }
    }
}
