/*
 * Provides the column options for the Operations repository. DoesServiceRepositoryAsync claims
 * only that repository name. GetColumnsOptionsAsync builds an ordered list whose order is the
 * column order: eight fixed columns, then five columns (amount, currency, company, branch and
 * country) repeated for the groups "1" and "2", eighteen in all. Pick lists come from the currency
 * data service, the company list, the identification types, and, inside the loop, the branch and
 * country lists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Abp.Dependency;
using Abp.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Core.Shared.Configuration;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Psp
{
    public class SosPspOperacionCaptureOnlyRepositoryServices : RepositoryServices, ITransientDependency
    {
        /// <summary>
        /// The decision depends only on the name; tenantId is not used.
        /// </summary>
        public override Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName)
        {
            return Task.FromResult(repositoryName == RepositoryNames.Operations);
        }

        public override async Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptionsAsync(int? tenantId, string repositoryName)
        {
            #region Constuyendo opciones para columnas

            List<RepositoryColumnOptions> columns = new List<RepositoryColumnOptions>();
            RepositoryColumnOptions column;
            RepositoryColumnOptions columnQuery;
            
            // The company list is loaded once and reused for all three Empresa columns.
            List<Empresa> empresas = await this.GetCompanyListAsync(tenantId);

            // MONEDA_OLD and MONEDA get the same items from the same currency list.
            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.MONEDA_OLD,
                Title = L("Moneda_old"),
                Searchable = false,
                Width = 100,
                Sortable = false,
                ValueItems = new List<RepositoryColumnValueItem>()
            };
            columns.Add(column);

            // Currencies are ordered by BussinesValue and then Ratio, and that order becomes the
            // order of the pick list.
            List<Descriptive> descriptives = await GetRepositoryDataService<SosModule.Parametrization.SosMoneda>().GetAllAsync(tenantId, async (ws, list) =>
            {
                return await ws.GetAll().OrderBy((o) => o.BussinesValue).ThenBy((o) => o.Ratio).ToListAsync();
            });
            foreach (var descriptive in descriptives)
            {
                column.ValueItems.Add(new RepositoryColumnValueItem()
                {
                    Value = descriptive.Id,
                    Label = descriptive.Name,
                    Information = descriptive.BussinesValue
                });
            }

            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.MONEDA,
                Title = L("Moneda"),
                TitleTooltip = SosPspColumnTooltips.MONEDA,
                Searchable = false,
                Width = 100,
                Sortable = false,
                ValueItems = new List<RepositoryColumnValueItem>()
            };
            columns.Add(column);

            foreach (Descriptive descriptive in descriptives)
            {
                column.ValueItems.Add(new RepositoryColumnValueItem()
                {
                    Value = descriptive.Id,
                    Label = descriptive.Name,
                    Information = descriptive.BussinesValue
                });
            }

            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.EMPRESA,
                Title = L("Empresa"),
                TitleTooltip = SosPspColumnTooltips.EMPRESA,
                Searchable = false,
                Width = 200,
                Sortable = false,
                ValueItems = new List<RepositoryColumnValueItem>()
            };

            columns.Add(column);
            foreach (Empresa empresa in empresas)
            {
                column.ValueItems.Add(new RepositoryColumnValueItem()
                {
                    Value = empresa.id,
                    Label = empresa.descripcion
                });
            }


            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.MONTO,
                Title = L("Monto"),
                TitleTooltip = SosPspColumnTooltips.MONTO,
                Searchable = false,
                Width = 120,
                Sortable = false
            };
            columns.Add(column);

            
            // Identification types are fetched with tenant id 0, not the caller's tenantId.
            List<Peltafen.Compliance.People.IdentificationType> identificationTypes = await this.GetRepositoryDataService<IdentificationType>().GetAllAsync(0, async (ws, list) =>
            {
                return await ws.GetAll().ToListAsync();
            });

            // TITULAR gets an empty ValueItems list, since nothing is added to it.
            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.TITULAR,
                Title = L("Titular"),
                Searchable = false,
                Width = 120,
                Sortable = false,
                ValueItems = new List<RepositoryColumnValueItem>()
            };
            columns.Add(column);

            
            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.TITULAR_TIPODOCIDENTIDAD,
                Title = L("Titular_TipoDocIdentidad"),
                Searchable = false,
                Width = 250,
                Sortable = false,
                ValueItems = new List<RepositoryColumnValueItem>()
            };
            columns.Add(column);
            // Each item carries the type's ExternalCode as Information.
            foreach (IdentificationType ident in identificationTypes)
            {
                column.ValueItems.Add(new RepositoryColumnValueItem()
                {
                    Value = ident.Id,
                    Label = ident.Name,
                    Information = ident.ExternalCode
                });
            }

            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.TITULAR_DOCIDENTIDAD,
                Title = L("Titular_DocIdentidad"),
                Searchable = false,
                Width = 200,
                Sortable = false
            };
            columns.Add(column);

            
            column = new RepositoryColumnOptions()
            {
                ColumnName = SosPspPorcessingColumnNames.TITULAR_ND_DOCIDENTIDAD,
                Title = L("Titular_NoDocIdentidad"),
                TitleTooltip = SosPspColumnTooltips.TITULAR_NO_DOC_IDENTIDAD,
                Searchable = false,
                Width = 150,
                Sortable = false
            };
            columns.Add(column);
            // Each group adds five columns that repeat the MONTO, MONEDA and EMPRESA names used in
            // the fixed block. Nothing in the options differs between group "1" and group "2".
            string[] numeroGrupo = new string[] { "1", "2" };
            foreach (string numero in numeroGrupo)
            {
                columnQuery = new RepositoryColumnOptions() 
                { 
                    ColumnName = SosPspPorcessingColumnNames.MONTO, 
                    Title = L("Monto"),
                    TitleTooltip = SosPspColumnTooltips.MONTO,
                    Searchable = false,
                    Width = 120,
                    Sortable = false
                };
                columns.Add(columnQuery);
                
                columnQuery = new RepositoryColumnOptions()
                {
                    ColumnName = SosPspPorcessingColumnNames.MONEDA,
                    Title = L("Moneda"),
                    TitleTooltip = SosPspColumnTooltips.MONEDA,
                    Searchable = false,
                    Width = 100,
                    Sortable = false,
                    ValueItems = new List<RepositoryColumnValueItem>()
                };
                columns.Add(columnQuery);
                // The explicit SosMoneda type makes foreach cast each element, so the currency
                // list must hold only SosMoneda instances.
                foreach (SosMoneda moneda in descriptives)
                {
                    columnQuery.ValueItems.Add(new RepositoryColumnValueItem()
                    {
                        Value = moneda.Id,
                        Label = moneda.Name,
                        Information = moneda.BussinesValue
                    });
                }
                
                columnQuery = new RepositoryColumnOptions()
                {
                    ColumnName = SosPspPorcessingColumnNames.EMPRESA,
                    Title = L("Empresa"),
                    TitleTooltip = SosPspColumnTooltips.EMPRESA,
                    Searchable = false,
                    Width = 200,
                    Sortable = false,
                    ValueItems = new List<RepositoryColumnValueItem>()
                };

                columns.Add(columnQuery);
                foreach (Empresa empresa in empresas)
                {
                    columnQuery.ValueItems.Add(new RepositoryColumnValueItem()
                    {
                        Value = empresa.id,
                        Label = empresa.descripcion
                    });
                }
                
                columnQuery = new RepositoryColumnOptions()
                {
                    ColumnName = SosPspPorcessingColumnNames.SUCURSAL,
                    Title = L("Sucursal"),
                    Searchable = false,
                    Width = 200,
                    Sortable = false,
                    ValueItems = new List<RepositoryColumnValueItem>()
                };

                columns.Add(columnQuery);
                // Branches are fetched again on each pass, so there are two calls for the two
                // groups; countries below are fetched the same way.
                List<Sucursal> subsidiaries = await this.GetSubsidiaryListAsync(tenantId);
                foreach (Sucursal subs in subsidiaries)
                {
                    columnQuery.ValueItems.Add(new RepositoryColumnValueItem()
                    {
                        Value = subs.id,
                        Label = subs.descripcion
                    });
                }

                columnQuery = new RepositoryColumnOptions()
                {
                    ColumnName = SosPspPorcessingColumnNames.PAIS,
                    Title = L("Pais"),
                    Searchable = false,
                    Width = 200,
                    Sortable = false,
                    ValueItems = new List<RepositoryColumnValueItem>()
                };

                columns.Add(columnQuery);
                List<Pais> paises = await this.GetCountryListAsync(tenantId);
                foreach (Pais pais in paises)
                {
                    // Each country item's Information comes from pais.GetInformation().
                    columnQuery.ValueItems.Add(new RepositoryColumnValueItem()
                    {
                        Value = pais.id,
                        Label = pais.descripcion,
                        Information = pais.GetInformation()
                    });
                }

            } // Fin foreach

            #endregion

            return columns;
        }
    }
}
