using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// A page of a business's operations and the filters of its list; a null list filters nothing.
    /// </summary>
    public class SosOperacionListInput : PagedResultRequestDto
    {
        public List<EntityDto<long>> OpTypeIdsForFilter { get; set; }

        public List<EntityDto<long?>> ProductIdsForFilter { get; set; }

        public List<EntityDto> EmpresaIdsForFilter { get; set; }

        public List<EntityDto<long?>> CuentaIdsForFilter { get; set; }

        public List<EntityDto<long>> PersonIdsForFilter { get; set; }

        public List<NameValueDto> OriginsForFilter { get; set; }

        /// <summary>
        /// The company (by name) of the operation's account.
        /// </summary>
        public NameValueDto Empresa { get; set; }

        public DateTime? FechaOperacionFrom { get; set; }

        public DateTime? FechaOperacionTo { get; set; }
    }

    /// <summary>
    /// A list input of the businesses that take the tenant, a text filter and the own-transactions
    /// choice in the body.
    /// </summary>
    public class SosOperacionTextListInput : SosOperacionListInput
    {
        public int TenantId { get; set; }

        /// <summary>
        /// Text looked for in the operation's number, person and type.
        /// </summary>
        public string Filter { get; set; }

        public bool OnlyOwnTransactions { get; set; }

        public int FilterSkipCount { get; set; }
    }

    /// <summary>
    /// The operations listed and the page they were asked for.
    /// </summary>
    public class SosOperacionPageOutput<TView> : PagedResultDto<TView>
    {
        public int MaxResultCount { get; set; }

        public int SkipCount { get; set; }
    }
}
