/*
 * Copies a template tenant's base accumulator configurations, meaning those with no BaseConceptId,
 * into a new tenant. For each one it derives a base concept id and skips the accumulator if the
 * target tenant already has a row with that id. Otherwise it inserts the row with a raw
 * parameterized SQL command inside its own unit of work and transaction, then reads the row back
 * to learn its new id. It then copies the responsibilities linked to the source accumulator and
 * adds a reportability link for each one, saving them with one SaveChangesAsync per accumulator.
 * Because of the existence check, a repeated run skips accumulators that are already copied.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.Common;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore;
using Peltafen.Compliance.Base;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Responsability;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// During creation of a new tenant, this class will be called to initialize it.
    /// </summary>
    public partial class SosTenantInitializer : ITenantInitializer
    {
        public int Order => (int)ITenantInitializerOrder.Sos;

        public async Task InitializeTenantAsync(int fromTenantId, int toTenantId)
        {
            // This can be null when the target tenant has no descriptive of that group, in which
            // case each reportability gets 3 as its id.
            var operacion = Context.Descriptives.Where(d => d.ModuleTypeKey == Descriptive.DscDescriptiveGroupFrOpType && d.TenantId == toTenantId).FirstOrDefault();

            // todos los acumuladores del modelo base...
            var acumuladores = Context.SosAcumulatorConfigurations
                .AsNoTracking()
                .Where(acum => acum.BaseConceptId == null && acum.TenId == fromTenantId)
                .ToList();

            // The source rows are loaded with AsNoTracking, so the property changes below are not
            // saved by EF; the copy is persisted only by the raw insert.
            foreach (var acum in acumuladores)
            {
                // copiar cada acumulador
                var baseId = GeneralComponentInfoServiceBase.BaseConceptAcumulator + acum.Id;

                // This lookup by tenant and base concept id is what makes the copy skip
                // accumulators already present in the target tenant.
                var acumInDb = await Context.SosAcumulatorConfigurations
                    .Where(c => c.TenId == toTenantId && c.BaseConceptId == baseId)
                    .FirstOrDefaultAsync();

                if (acumInDb == null)
                {
                    var dbContext = EfCoreRepositoryContext;

                    // The BaseConceptId set here feeds the BASECONCEPTID parameter, which links
                    // the inserted row to the read-back query that follows.
                    acum.TenId = toTenantId;
                    acum.BaseConceptId = baseId;
                    acum.AceID = 0;
                    acum.AceIDSos = 0;

                    // The column list and the values list must stay in the same order. The table
                    // name comes from the EF model, and the key column is not listed, so its value
                    // is assigned by the database and read back afterwards.
                    var insertSql = $@"insert into {dbContext.GetTableName<SosAcumulatorConfiguration>()}
(TEN_ID,ACLNOMBRE,ACLDESCRIPCION,FNC_ID,TBC_ID,ACLIDACUMULABLEFORMATO,ACLFILTERCRITERIA,NPR_ID,ACLFILTROPRODUCTOSUJETO,ORE_ID,ACLFILTROORIGENSUJETO,ACLCALCULO,ACLPERIODO,ACLSEVERITY,ACLSCORE,ACLMAXOFFSET,ACLTOLERANCEOFFSET,ACLDIVISOR,ACLFLAGS,ACLMONITOR,ACLFACTOR,ACLMONEDA,ACLINSTRUMENTOBURO,ACLWHPARTIDADOBLE,ACLSISTEMA,ACLCREADO,ACLMODIFICADO,CFI_ID,ACLMONEDAVALOR,ACLACUMUTTER,ACLESTADO,ACLWHVERIFICACION,BASECONCEPTID)
values
(@TEN_ID,@ACLNOMBRE,@ACLDESCRIPCION,@FNC_ID,@TBC_ID,@ACLIDACUMULABLEFORMATO,@ACLFILTERCRITERIA,@NPR_ID,@ACLFILTROPRODUCTOSUJETO,@ORE_ID,@ACLFILTROORIGENSUJETO,@ACLCALCULO,@ACLPERIODO,@ACLSEVERITY,@ACLSCORE,@ACLMAXOFFSET,@ACLTOLERANCEOFFSET,@ACLDIVISOR,@ACLFLAGS,@ACLMONITOR,@ACLFACTOR,@ACLMONEDA,@ACLINSTRUMENTOBURO,@ACLWHPARTIDADOBLE,@ACLSISTEMA,@ACLCREADO,@ACLMODIFICADO,@CFI_ID,@ACLMONEDAVALOR,@ACLACUMUTTER,@ACLESTADO,@ACLWHVERIFICACION,@BASECONCEPTID)";

                    using (var unitOfWork = UnitOfWorkManager.Begin())
                    using (var transaction = dbContext.Database.BeginTransaction())
                    {
                        // The raw command runs on EF's own connection and is enlisted in the EF
                        // transaction through GetDbTransaction; both as-casts give null under a
                        // provider other than SqlClient.
                        var cn = dbContext.Database.GetDbConnection() as SqlConnection;
                        using (var cmd = new SqlCommand(insertSql, cn, transaction.GetDbTransaction() as SqlTransaction))
                        {
                            // Nullable values are mapped to DBNull.Value because SqlClient treats
                            // a parameter whose Value is null as not supplied, and the insert then
                            // fails.
                            cmd.Parameters.Add(new SqlParameter("TEN_ID", toTenantId));
                            cmd.Parameters.Add(new SqlParameter("ACLNOMBRE", acum.AclNombre));
                            cmd.Parameters.Add(new SqlParameter("ACLDESCRIPCION", acum.AclDescripcion));
                            cmd.Parameters.Add(new SqlParameter("FNC_ID", acum.FncId));
                            cmd.Parameters.Add(new SqlParameter("TBC_ID", acum.TbcId ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLIDACUMULABLEFORMATO", acum.AclIdAcumulableFormato ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLFILTERCRITERIA", acum.AclFilterCriteria ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("NPR_ID", acum.NprId ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLFILTROPRODUCTOSUJETO", acum.AclFiltroProductoSujeto ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ORE_ID", acum.OreId ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLFILTROORIGENSUJETO", acum.AclFiltroOrigenSujeto ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLCALCULO", acum.AclCalculo));
                            cmd.Parameters.Add(new SqlParameter("ACLPERIODO", acum.AclPeriodo));
                            cmd.Parameters.Add(new SqlParameter("ACLSEVERITY", acum.AclSeverity ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLSCORE", acum.AclScore ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLMAXOFFSET", acum.AclMaxOffset));
                            cmd.Parameters.Add(new SqlParameter("ACLTOLERANCEOFFSET", acum.AclToleranceOffset));
                            cmd.Parameters.Add(new SqlParameter("ACLDIVISOR", acum.AclDivisor));
                            cmd.Parameters.Add(new SqlParameter("ACLFLAGS", acum.AclFlags));
                            cmd.Parameters.Add(new SqlParameter("ACLMONITOR", acum.AclMonitor));
                            cmd.Parameters.Add(new SqlParameter("ACLFACTOR", acum.AclFactor));
                            cmd.Parameters.Add(new SqlParameter("ACLMONEDA", acum.AclMoneda ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLINSTRUMENTOBURO", acum.AclInstrumentoBuro ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLWHPARTIDADOBLE", acum.AclWhPartidaDoble));
                            cmd.Parameters.Add(new SqlParameter("ACLSISTEMA", acum.AclSistema));
                            cmd.Parameters.Add(new SqlParameter("ACLCREADO", acum.AclCreado));
                            cmd.Parameters.Add(new SqlParameter("ACLMODIFICADO", acum.AclModificado));
                            cmd.Parameters.Add(new SqlParameter("CFI_ID", acum.CfiId ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLMONEDAVALOR", acum.AclMonedaValor ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLACUMUTTER", acum.AclAcumutter ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("ACLESTADO", acum.AclEstado));
                            cmd.Parameters.Add(new SqlParameter("ACLWHVERIFICACION", acum.AclWhVerificacion ?? (object)DBNull.Value));
                            cmd.Parameters.Add(new SqlParameter("BASECONCEPTID", acum.BaseConceptId));

                            // The result is ignored; ExecuteScalar only runs the insert.
                            cmd.ExecuteScalar();
                        }

                        // The transaction commits before the unit of work completes, so the
                        // read-back below can see the row.
                        transaction.Commit();
                        unitOfWork.Complete();
                    }

                    // insert exitoso
                    var newAcumInDb = await Context.SosAcumulatorConfigurations
                        .Where(c => c.TenId == toTenantId && c.BaseConceptId == baseId)
                        .FirstOrDefaultAsync();

                    // copiar responsibilities que dependen de cada acumulador y adicionar nuevos para cada operacion...

                    var reports = await Context.ResponsabilityBases
                        .AsNoTracking()
                        .Where(r => r.AccessorKindId == 1 && r.ProductId == acum.Id && r.TenId == fromTenantId)
                        .ToListAsync();

                    // Reports are loaded without tracking, so each can be added again as a new
                    // entity once its Id is reset to default and its key is left to the database.
                    foreach (var report in reports)
                    {
                        // copiando una responsabilidad desde la plantilla a los acumuladores creados en el tenant...
                        report.Id = default;
                        report.TenId = toTenantId;
                        report.ProductId = newAcumInDb.Id;
                        // A base id such as "R1" with new accumulator id 42 becomes "R1-42"; null
                        // stays null.
                        report.BaseModelResponsabilityBasisId = report.BaseModelResponsabilityBasisId != null ? report.BaseModelResponsabilityBasisId + "-" + newAcumInDb.Id : null;

                        Context.ResponsabilityBases.Add(report);

                        // create a new relation between report and workflow for tenant
                        var newResponsabilityReportability = new ResponsabilityReportability
                        {
                            TenId = toTenantId,
                            ReportabilityId = operacion != null ? (int)operacion.Id : 3,
                        };

                        // One reportability is added per copied report, and no report also means
                        // no reportability.
                        Context.ResponsabilityReportability.Add(newResponsabilityReportability);
                    }

                    // The responsibilities and reportabilities of this accumulator are saved in
                    // one call.
                    await Context.SaveChangesAsync();
                }
            }
        }
    }
}
