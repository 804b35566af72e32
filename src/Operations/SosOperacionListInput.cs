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
}
