/*
 * Builds the accumulator report for one person as an InfoServiceResultSet of sections. It finds
 * the person's behavior record, loads the matching accumulators and sub-accumulators, and adds a
 * catalog section and a person section. Then come totals chosen by the first accumulator's catalog
 * type, sections for the sub-accumulator key combinations, per-product debit and credit sections,
 * and one twelve-month section per statistic group. Section ids come from the running section
 * count, so the order in which sections are added fixes their ids. An exception is logged and the
 * sections built so far are kept, then transformed and returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;

using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using Peltafen.Compliance;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Data.InfoServices;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.PersonInformationServices
{
    public partial class AcumulatorsPersonInformationService : IPersonInformationService
    {
        /// <summary>
        /// The UnitOfWork attribute provides the UnitOfWorkManager.Current that every database call
        /// below relies on.
        /// </summary>
        [UnitOfWork]
        public async Task<InfoServiceResultSet> GetPersonInformationAsync(int tenantId, long personId)
        {
            // Amounts are converted with en-US formatting, so a string Amount of "1234.50" reads
            // as 1234.50 whatever the server culture is.
            NumberFormatInfo enUsNumFormat = new CultureInfo("en-US").NumberFormat;
            InfoServiceResultSet resultSet = new InfoServiceResultSet() { Sections = new List<InfoServiceResultSection>() };

            try
            {
                var behavior = (await UnitOfWorkManager.Current.GetDbContextAsync<ComplianceDbContext>(GetTenant(tenantId))).SosPersonBehavior.FirstOrDefault(b => b.PersonId == personId);
                // With no behavior record the empty result is returned early, without the
                // TransformResult step at the end.
                if (behavior == null)
                {
                    return resultSet;
                }

                // All of the behavior's accumulators are loaded into a list; the sums below run in
                // memory.
                var acumulators = await UnitOfWorkManager.Current.GetAcumulators(tenantId, (accDbContext) => 
                    accDbContext.SosAcumulators.Where(a => a.PersonBehaviorId == behavior.Id).ToListAsync());

                // 26231 - Group by catalogId
                var sectionCatalog = new InfoServiceResultSection() { Id = "1", Name = "Catalogo", BasicFields = new List<DataModelField>() };
                resultSet.Sections.Add(sectionCatalog);
                // Section 1 holds the behavior's CatalogId. The Debit/Loan and Transfer totals
                // below are added to this same section.
                sectionCatalog.BasicFields.Add(new DataModelField() { Name = "Catalogo", Id = "Name", Value = behavior.CatalogId });

                // Section 2 holds the person id and is flagged HasSeveralItems.
                var sectionType = new InfoServiceResultSection() { Id = "2", Name = "Catalogo", BasicFields = new List<DataModelField>(), HasSeveralItems = true };
                resultSet.Sections.Add(sectionType);
                sectionType.BasicFields.Add(new DataModelField() { Name = "Catalogo", Id = "Name", Value = personId.ToString() });

                // When there are no accumulators, no totals, sub-accumulator or product sections
                // are built, but the month sections further down still are.
                if (acumulators != null && acumulators.Count() > 0)
                {
                    // Only the first accumulator's SosConfig.CatalogId decides which totals are
                    // built for the whole list; any other value adds no totals.
                    String accumulatorType = acumulators[0].SosConfig.CatalogId;
                    if (accumulatorType == "Debit" || accumulatorType == "Loan")
                    {
                        // Counts add up ItemCount and amounts add up the converted Amount. Two
                        // Cred rows with ItemCount 2 and 3 give CreditSum 5.
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "CreditSum", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Cred).Sum(o => o.ItemCount).ToString() });
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "DebitSum", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Debt).Sum(o => o.ItemCount).ToString() });
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "CreditMountSum", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Cred).Sum(o => Convert.ToDecimal(o.Amount, enUsNumFormat)).ToString() });
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "DebitMountSum", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Debt).Sum(o => Convert.ToDecimal(o.Amount, enUsNumFormat)).ToString() });
                    }
                    else if (accumulatorType == "Exchange")
                    {
                        // 26231 - Operaciones No Registradas
                        foreach (var group in acumulators.GroupBy(a => a.OperationTypeCatalogId))
                        {
                            var section = new InfoServiceResultSection() { Id = (resultSet.Sections.Count() + 1).ToString(), Name = group.Key, BasicFields = new List<DataModelField>() };
                            section.BasicFields.Add(new DataModelField() { Name = "GroupName", Value = group.Key });
                            section.BasicFields.Add(new DataModelField() { Name = "ItemCount", Value = group.Sum(o => o.ItemCount).ToString() });
                            resultSet.Sections.Add(section);
                        }
                    }
                    else if (accumulatorType == "Transfer")
                    {
                        // Transfer totals split rows by ValueType: Out rows go to the Out fields
                        // and Off rows to the In fields.
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "OutCount", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Out).Sum(o => o.ItemCount).ToString() });
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "InCount", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Off).Sum(o => o.ItemCount).ToString() });
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "OutMountSum", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Out).Sum(o => Convert.ToDecimal(o.Amount, enUsNumFormat)).ToString() });
                        sectionCatalog.BasicFields.Add(new DataModelField() { Name = "InMountSum", Id = "Name", Value = acumulators.Where(a => a.ValueType == SosValueType.Off).Sum(o => Convert.ToDecimal(o.Amount, enUsNumFormat)).ToString() });
                    }
                    var subAccumulators = await UnitOfWorkManager.Current.GetAcumulators(tenantId, async (accDbContext) => 
                        await accDbContext.SosSubAcumulators.Where(a => a.PersonBehaviorId == behavior.Id).ToListAsync());

                    // One section per distinct combination of the five keys; these sections hold
                    // only the key values, with no sums.
                    var subAccumulatorGroups = subAccumulators.GroupBy(a => new { a.CatalogId, a.CaseCatalogId, a.WhithCatalogId, a.ThroughCatalogId, a.Modality });
                    foreach (var group in subAccumulatorGroups)
                    {
                        var section = new InfoServiceResultSection() { Id = (resultSet.Sections.Count() + 1).ToString(), Name = group.Key.CatalogId, BasicFields = new List<DataModelField>() };
                        section.BasicFields.Add(new DataModelField() { Name = "CatalogId", Value = group.Key.CatalogId });
                        section.BasicFields.Add(new DataModelField() { Name = "Actividad", Value = group.Key.CaseCatalogId });
                        section.BasicFields.Add(new DataModelField() { Name = "Canal", Value = group.Key.WhithCatalogId });
                        section.BasicFields.Add(new DataModelField() { Name = "Product", Value = group.Key.ThroughCatalogId });
                        section.BasicFields.Add(new DataModelField() { Name = "Modality", Value = group.Key.Modality ? "True" : "False" });
                        resultSet.Sections.Add(section);
                    }

                    // NRC-0591 - Acumulador por productos
                    var productGroup = acumulators.GroupBy(o => o.CatalogId).ToList();
                    foreach (var group in productGroup)
                    {
                        var section = new InfoServiceResultSection() { Id = (resultSet.Sections.Count() + 1).ToString(), Name = "Product", BasicFields = new List<DataModelField>() };
                        section.BasicFields.Add(new DataModelField() { Name = "Product", Value = group.Key });
                        var debitAcumulator = group.Where(o => o.ValueType == SosValueType.Debt).FirstOrDefault();
                        if (debitAcumulator != null)
                            section.BasicFields.Add(new DataModelField() { Name = "Debit", Value = Convert.ToDecimal(debitAcumulator.Amount, enUsNumFormat).ToString() });
                        var creditAcumulator = group.Where(o => o.ValueType == SosValueType.Cred).FirstOrDefault();
                        if (creditAcumulator != null)
                            section.BasicFields.Add(new DataModelField() { Name = "Credit", Value = Convert.ToDecimal(creditAcumulator.Amount, enUsNumFormat).ToString() });
                        resultSet.Sections.Add(section);
                    }
                }

                // The sub-accumulators are loaded again here, outside the accumulator check, so
                // month sections can appear for a person with no accumulators.
                var monthAccumulators = await UnitOfWorkManager.Current.GetAcumulators(tenantId, async (accDbContext) => await accDbContext.SosSubAcumulators.Where(a => a.PersonBehaviorId == behavior.Id).ToListAsync());

                // Saldo Promedio Mensual A La Fecha Del Corte
                var monthGroups = monthAccumulators.Where(s => s.CalcStatistic).GroupBy(a => new { a.CatalogId, a.WhithCatalogId, a.ThroughCatalogId })
                    .OrderBy(o => o.Key.CatalogId)
                    .ThenBy(o => o.Key.WhithCatalogId)
                    .ThenBy(o => o.Key.ThroughCatalogId)
                    .ToList();

                foreach (var group in monthGroups)
                {
                    var groupAccumulators = group.ToList();
                    // The latest row is found by Year * 100 + Month: 2024/3 gives 202403, which
                    // beats 2023/11 at 202311. A group always has at least one row, so First
                    // cannot fail.
                    var lastAccumulator = groupAccumulators.OrderByDescending(a => a.Year * 100 + a.Month).First();
                    var section = new InfoServiceResultSection()
                    {
                        Id = (resultSet.Sections.Count() + 1).ToString(),
                        Name = group.Key.CatalogId,
                        BasicFields = new List<DataModelField>()
                    };

                    // Each month adds up ItemCount over every year in the group, converted to int.
                    // Rows for the same month in different years are added together.
                    var Enero = groupAccumulators.Where(m => m.Month == 1).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Febrero = groupAccumulators.Where(m => m.Month == 2).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Marzo = groupAccumulators.Where(m => m.Month == 3).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Abril = groupAccumulators.Where(m => m.Month == 4).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Mayo = groupAccumulators.Where(m => m.Month == 5).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Junio = groupAccumulators.Where(m => m.Month == 6).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Julio = groupAccumulators.Where(m => m.Month == 7).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Agosto = groupAccumulators.Where(m => m.Month == 8).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Septiembre = groupAccumulators.Where(m => m.Month == 9).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Octubre = groupAccumulators.Where(m => m.Month == 10).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Noviembre = groupAccumulators.Where(m => m.Month == 11).Sum(m => Convert.ToInt32(m.ItemCount));
                    var Diciembre = groupAccumulators.Where(m => m.Month == 12).Sum(m => Convert.ToInt32(m.ItemCount));

                    // The twelve totals in calendar order, used for the average below.
                    var production = new[] { Enero, Febrero, Marzo, Abril, Mayo, Junio, Julio, Agosto, Septiembre, Octubre, Noviembre, Diciembre };

                    // A month's date falls in the twelve months up to the last accumulator's: a month
                    // after its month is of the year before, e.g. with the last in 2024/3 November is 2023/11/1.
                    string Fecha(int mes) => $"{(mes > lastAccumulator.Month ? lastAccumulator.Year - 1 : lastAccumulator.Year)}/{mes}/1";

                    // Every month always gets a count field; the matching date field is added only
                    // when that count is above zero.
                    section.BasicFields.Add(new DataModelField() { Name = "Nombre", Value = group.Key.CatalogId });
                    section.BasicFields.Add(new DataModelField() { Name = "Enero", Value = Enero.ToString() });
                    if (Enero > 0) section.BasicFields.Add(new DataModelField() { Name = "EneroFecha", Value = Fecha(1) });
                    section.BasicFields.Add(new DataModelField() { Name = "Febrero", Value = Febrero.ToString() });
                    if (Febrero > 0) section.BasicFields.Add(new DataModelField() { Name = "FebreroFecha", Value = Fecha(2) });
                    section.BasicFields.Add(new DataModelField() { Name = "Marzo", Value = Marzo.ToString() });
                    if (Marzo > 0) section.BasicFields.Add(new DataModelField() { Name = "MarzoFecha", Value = Fecha(3) });
                    section.BasicFields.Add(new DataModelField() { Name = "Abril", Value = Abril.ToString() });
                    if (Abril > 0) section.BasicFields.Add(new DataModelField() { Name = "AbrilFecha", Value = Fecha(4) });
                    section.BasicFields.Add(new DataModelField() { Name = "Mayo", Value = Mayo.ToString() });
                    if (Mayo > 0) section.BasicFields.Add(new DataModelField() { Name = "MayoFecha", Value = Fecha(5) });
                    section.BasicFields.Add(new DataModelField() { Name = "Junio", Value = Junio.ToString() });
                    if (Junio > 0) section.BasicFields.Add(new DataModelField() { Name = "JunioFecha", Value = Fecha(6) });
                    section.BasicFields.Add(new DataModelField() { Name = "Julio", Value = Julio.ToString() });
                    if (Julio > 0) section.BasicFields.Add(new DataModelField() { Name = "JulioFecha", Value = Fecha(7) });
                    section.BasicFields.Add(new DataModelField() { Name = "Agosto", Value = Agosto.ToString() });
                    if (Agosto > 0) section.BasicFields.Add(new DataModelField() { Name = "AgostoFecha", Value = Fecha(8) });
                    section.BasicFields.Add(new DataModelField() { Name = "Septiembre", Value = Septiembre.ToString() });
                    if (Septiembre > 0) section.BasicFields.Add(new DataModelField() { Name = "SeptiembreFecha", Value = Fecha(9) });
                    section.BasicFields.Add(new DataModelField() { Name = "Octubre", Value = Octubre.ToString() });
                    if (Octubre > 0) section.BasicFields.Add(new DataModelField() { Name = "OctubreFecha", Value = Fecha(10) });
                    section.BasicFields.Add(new DataModelField() { Name = "Noviembre", Value = Noviembre.ToString() });
                    if (Noviembre > 0) section.BasicFields.Add(new DataModelField() { Name = "NoviembreFecha", Value = Fecha(11) });
                    section.BasicFields.Add(new DataModelField() { Name = "Diciembre", Value = Diciembre.ToString() });
                    if (Diciembre > 0) section.BasicFields.Add(new DataModelField() { Name = "DiciembreFecha", Value = Fecha(12) });
                    // The average divides by the number of non-zero months only, for example
                    // (10+0+20)/2 = 15. With no movement at all the average is 0.
                    section.BasicFields.Add(new DataModelField() { Name = "Promedio", Value = ((decimal)production.Sum() / (decimal)Math.Max(1, production.Count(o => o > 0))).ToString("0.##") });

                    // Sixteen grid columns: three leading ones, one for each month, and Promedio.
                    var columnMainModel = new DataModel() { Columns = new List<DataModelColumn>() };
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Saldo Promedio", Width = 28 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Medio de Pago", Width = 13 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Elemento a Movilizar", Width = 15 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Enero", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Febrero", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Marzo", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Abril", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Mayo", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Junio", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Julio", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Agosto", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Septiembre", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Octubre", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Noviembre", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Diciembre", Width = 12 });
                    columnMainModel.Columns.Add(new DataModelColumn() { Title = "Promedio", Width = 15 });
                    section.MainColumnModel = columnMainModel;

                    resultSet.Sections.Add(section);
                } // Fin agrupamiento de meses
            } // Fin try
            catch (Exception e)
            {
                // The error is only logged. The sections added before it stay in the result, which
                // still goes through the transform below.
                this.Logger.LogError(e.ToString());
            }

            // The transform uses the Personalizado appearance and this service's name. It runs on
            // every path except the early return for a missing behavior.
            resultSet.TransformResult(new Peltafen.Compliance.Data.TransformParams(new S3SResourceLocator(S3SResourceLocator.Appearance.Personalizado, "AcumulatorsPersonInformationService")));
            return resultSet;
        }
    }
}
