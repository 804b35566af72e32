using System.Linq;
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

    public class SosCvaOperacionListInput : SosOperacionTextListInput
    {
    }

    public class SosCvaOperacionListOutput : SosOperacionPageOutput<SosCvaOperacionListView>
    {
    }
}
