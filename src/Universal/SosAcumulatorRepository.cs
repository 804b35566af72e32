/*
 * Reads SOS accumulator rows for IGR computation. One query picks a single accumulator id for a
 * person over an optional date range, and the other reads period property values through an
 * accumulator configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore.Repositories;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.Utils;

namespace Peltafen.Compliance.SosModule.Universal
{
    public class SosAcumulatorRepository : ComplianceRepositoryBase<SosAcumulator, string>
    {
        /// <summary>
        /// Uses its own DbContext, leaving the unit of work aside. It keeps undeleted FIRMEZA_IGR
        /// rows for the person, applies each date bound only when given and inclusive by day, then
        /// takes the row created earliest.
        /// </summary>
        public string GetHigherRiskAcumulatorIdForIgrComputation(long personId, DateTime? from, DateTime? to)
        {
            using (var db = new ComplianceDbContext())
            {
                var query = db.Sos_Acumuladores
                    .Where(a => a.DeletionTime == null && a.PersonId == personId && a.Clave == "FIRMEZA_IGR");

                if (from is not null)
                {
                    query = query.Where(a => a.Fecha.Date >= from.Value.Date);
                }

                if (to is not null)
                {
                    query = query.Where(a => a.Fecha.Date <= to.Value.Date);
                }

                query = query.OrderBy(a => a.CreationTime);

                var acumulator = query.FirstOrDefault();

                // When no row matches, the string "-1" is returned instead of null.
                return acumulator?.Id ?? "-1";
            }
        }

        /// <summary>
        /// Passes every argument straight to the configuration, which does the actual work.
        /// </summary>
        public List<decimal> GetPropertyValuesForIgrComputation(SosAcumulatorConfiguration acum, string periodKind, string property, string column, string columnValue, long personId, DateTime? from, DateTime? to)
            => acum.GetPeriodPropertyValues(periodKind, property, column, columnValue, personId, from, to);
    }
}
