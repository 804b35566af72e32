using System.Linq;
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

    public class SosConcesionariosOperacionListInput : SosOperacionTextListInput
    {
    }

    public class SosConcesionariosOperacionListOutput : SosOperacionPageOutput<SosConcesionariosOperacionListView>
    {
    }
}
