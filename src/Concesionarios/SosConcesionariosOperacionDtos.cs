using System.Linq;
using Abp.Application.Services.Dto;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    public class SosConcesionariosOperacionDto : SosOperacionDto
    {
        public SosConcesionariosOperacionDto(SosConcesionariosOperacion operacion) : base(operacion)
        {
        }

        public byte[] TransaccionTs { get; set; }
    }

    public class SosConcesionariosOperacionListView : SosOperacionListView
    {
        /// <summary>
        /// The tenant's operations whose number, person or type holds the filter text; what the
        /// user may see is VisibilitySettingsEnforcerFilter's.
        /// </summary>
        public static IQueryable<SosConcesionariosOperacionListView> BaseQuery(ComplianceDbContext cntx, int tenantId, string filter, bool onlyOwnTransactions, long userId) =>
            Query<SosConcesionariosOperacionListView, SosConcesionariosOperacion>(cntx, cntx.SosConcesionariosOperacion, tenantId, filter);
    }

    public class SosConcesionariosOperacionListInput : SosOperacionListInput
    {
        public int TenantId { get; set; }

        /// <summary>
        /// Text looked for in the operation's number, person and type.
        /// </summary>
        public string Filter { get; set; }

        public bool OnlyOwnTransactions { get; set; }

        public int FilterSkipCount { get; set; }
    }

    public class SosConcesionariosOperacionListOutput : PagedResultDto<SosConcesionariosOperacionListView>
    {
        public int MaxResultCount { get; set; }

        public int SkipCount { get; set; }
    }
}
