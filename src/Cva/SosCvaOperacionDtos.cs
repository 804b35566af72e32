using System.Linq;
using Abp.Application.Services.Dto;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Cva
{
    public class SosCvaOperacionDto : SosOperacionDto
    {
        public SosCvaOperacionDto(SosCvaOperacion operacion) : base(operacion)
        {
        }

        public byte[] TransaccionTs { get; set; }
    }

    public class SosCvaOperacionListView : SosOperacionListView
    {
        /// <summary>
        /// The tenant's operations whose number, person or type holds the filter text; what the
        /// user may see is VisibilitySettingsEnforcerFilter's.
        /// </summary>
        public static IQueryable<SosCvaOperacionListView> BaseQuery(ComplianceDbContext cntx, int tenantId, string filter, bool onlyOwnTransactions, long userId) =>
            Query<SosCvaOperacionListView, SosCvaOperacion>(cntx, cntx.SosCvaOperacion, tenantId, filter);
    }

    public class SosCvaOperacionListInput : SosOperacionListInput
    {
        public int TenantId { get; set; }

        /// <summary>
        /// Text looked for in the operation's number, person and type.
        /// </summary>
        public string Filter { get; set; }

        public bool OnlyOwnTransactions { get; set; }

        public int FilterSkipCount { get; set; }
    }

    public class SosCvaOperacionListOutput : PagedResultDto<SosCvaOperacionListView>
    {
        public int MaxResultCount { get; set; }

        public int SkipCount { get; set; }
    }
}
