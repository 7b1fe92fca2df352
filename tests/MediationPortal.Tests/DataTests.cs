/*
 * Works on the services' logging context directly and checks provider behaviour: case-insensitive
 * matching, change logging, nulls first with paging, and lazy loading during an open read. An
 * uncommitted DbContextTransaction rolls back when disposed.
 */
using System;
using System.Data.Entity;
using System.Linq;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using Xunit;

namespace MediationPortal.Tests
{
    /// <summary>
    /// The model's mapping and the PostgreSQL provider, through the services' own context. Each test works
    /// inside a transaction that it rolls back.
    /// </summary>
    [Collection("Site")]
    public class DataTests
    {
        [Fact]
        public void SavesEntityWithChildrenAndReadsItBackIgnoringCase()
        {
            using (var db = new MediationPortalEntitiesLoggable())
            using (db.Database.BeginTransaction())
            {
                var field = new nom_EducationField { GUID = Guid.NewGuid(), Name = "Тестова област", IsActive = true };
                field.nom_ProfessionalDirection.Add(new nom_ProfessionalDirection { GUID = Guid.NewGuid(), Name = "Първо направление", IsActive = true });
                field.nom_ProfessionalDirection.Add(new nom_ProfessionalDirection { GUID = Guid.NewGuid(), Name = "Второ направление", IsActive = true });
                db.nom_EducationField.Add(field);
                db.SaveChanges();

                // Stored as "Тестова област" but looked up in capitals, so the match depends on
                // the database comparing text without regard to case.
                var read = db.nom_EducationField.AsNoTracking().Include(f => f.nom_ProfessionalDirection).Single(f => f.Name == "ТЕСТОВА ОБЛАСТ");

                Assert.Equal(field.GUID, read.GUID);
                Assert.Equal(new[] { "Второ направление", "Първо направление" }, read.nom_ProfessionalDirection.Select(d => d.Name).OrderBy(n => n));
                var guid = field.GUID.ToString().ToUpper();
                // The logging context writes an Added row within the same transaction, and the
                // test expects the GUID in its NewValue in upper case.
                Assert.True(db.log_DBContextLog.Any(l => l.ActionType == "Added" && l.NewValue.Contains(guid)));
            }
        }

        [Fact]
        public void AscendingOrderPutsNullsFirstAndPagesAfterIt()
        {
            using (var db = new MediationPortalEntitiesLoggable())
            using (db.Database.BeginTransaction())
            {
                // A type without ColumnOrderNumber: PostgreSQL by default puts nulls last in
                // ascending order, so the first element is null only if the provider or mapping
                // changes that.
                db.nom_ApplicationFormType.Add(new nom_ApplicationFormType { GUID = Guid.NewGuid(), Name = "Без номер", IsActive = true });
                db.SaveChanges();

                var ordered = db.nom_ApplicationFormType.OrderBy(t => t.ColumnOrderNumber).Select(t => t.ColumnOrderNumber).ToList();
                var secondPage = db.nom_ApplicationFormType.OrderBy(t => t.ColumnOrderNumber).Skip(2).Take(2).Select(t => t.ColumnOrderNumber).ToList();

                Assert.Null(ordered[0]);
                Assert.Equal(ordered.Skip(2).Take(2), secondPage);
            }
        }

        [Fact]
        public void LazyLoadsWhileAnotherQueryIsBeingRead()
        {
            using (var db = new MediationPortalEntitiesLoggable())
            {
                var municipalities = 0;
                foreach (var district in db.nom_District)
                {
                    // Reading this lazy collection runs a second query while the districts query
                    // is still being read, which the connection must allow.
                    municipalities += district.nom_Municipality.Count;
                }

                Assert.Equal(db.nom_Municipality.Count(), municipalities);
            }
        }
    }
}
