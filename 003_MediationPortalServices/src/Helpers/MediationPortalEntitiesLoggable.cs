/*
 * Extends the MediationPortalEntities context so that SaveChanges also writes audit rows to
 * log_DBContextLog. SaveChanges walks the added, deleted and modified entity entries and asks
 * GetModifiedProperties which columns differ. That method uses Compare, which calls the default
 * comparer for each column's type through reflection. For each entity with changes, SaveChanges
 * builds one log row holding the old and new values as JSON and the user id from
 * CustomAppContext.Current. The rows are built before the entity changes are saved, and they are
 * added and saved in a second call afterwards.
 */
using MediationPortal.RegisterData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;

namespace MediationPortal.Services.Helpers
{
    public class MediationPortalEntitiesLoggable : MediationPortalEntities
    {
        public MediationPortalEntitiesLoggable() : base() { }

        public override int SaveChanges()
        {
            int response = 0;
            // Keyed by the entity object itself, so each entity gets at most one audit row per
            // save.
            var logReports = new Dictionary<object, LogReportInfo>();

            try
            {
                var objectContext = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext;

                // Relationship entries are skipped; only entity entries in the added, deleted or
                // modified states are audited.
                var stateEntries = from e in objectContext.ObjectStateManager.GetObjectStateEntries(System.Data.Entity.EntityState.Added | System.Data.Entity.EntityState.Deleted | System.Data.Entity.EntityState.Modified)
                                   where !e.IsRelationship && e.Entity != null
                                   select e;

                foreach (var p in stateEntries)
                {
                    Type entityType = System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(p.Entity.GetType());

                    ModifiedProperties modified = null;

                    // Added entries have no original values and deleted entries have no current
                    // values. That side is passed as null, and the matching dictionary in the
                    // result stays empty.
                    switch (p.State)
                    {
                        case EntityState.Added:
                            modified = GetModifiedProperties(null, p.CurrentValues);
                            break;
                        case EntityState.Deleted:
                            modified = GetModifiedProperties(p.OriginalValues, null);
                            break;
                        case EntityState.Modified:
                            modified = GetModifiedProperties(p.OriginalValues, p.CurrentValues);
                            break;
                    }

                    // A modified entity whose columns were all set back to their existing values
                    // yields no changed names, and so gets no audit row.
                    if (modified.Changed.Count() > 0)
                    {
                        // OldValue and NewValue are JSON objects mapping column name to value; a
                        // Name change gives {"Name":"A"} and {"Name":"B"}. UserID is null when no
                        // CustomAppContext is set.
                        var log_DBContextLog = new log_DBContextLog
                       {
                            ActionTable = p.EntitySet.Name,
                            Timestamp = DateTime.UtcNow,
                            UserID = CustomAppContext.Current != null ? CustomAppContext.Current.UserId : null,
                            OldValue = JsonConvert.SerializeObject(modified.Previous),
                            NewValue = JsonConvert.SerializeObject(modified.Current),
                            ActionType = p.State.ToString()
                       };  

                        //Tries to get table row.
                        try
                        {
                            // Only the first key value is used. It stays unset when
                            // EntityKeyValues is null, as it is for a temporary key, and also when
                            // the cast to Guid throws, because the empty catch swallows the error.
                            if (p.EntityKey.EntityKeyValues != null)
                                log_DBContextLog.TableRow = (Guid)p.EntityKey.EntityKeyValues[0].Value;
                        }
                        catch (Exception) { }

                        if (p.Entity != null)
                            logReports.Add(p.Entity, new LogReportInfo(GetPrimaryKeyName(p), log_DBContextLog));
                    }
                }

                // The entity changes are saved before the audit rows are added. A failure here
                // writes no audit rows; a failure in the second save leaves the entity changes
                // committed without their log.
                response = base.SaveChanges();

                if (logReports.Count > 0)
                {
                    foreach (var logReport in logReports)
                    {
                        this.log_DBContextLog.Add(logReport.Value.Report);
                    }

                    // Calling base rather than this.SaveChanges keeps the log rows themselves from
                    // being audited. The count returned adds both saves: two changed entities give
                    // 2 + 2 = 4.
                    response += base.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return response;
        }

        /// <summary>
        /// Reads the named property by reflection and returns its string form.
        /// </summary>
        private string GetPrimaryKeyValue(string primaryKeyName, object entity)
        {
            return entity.GetType().GetProperty(primaryKeyName).GetValue(entity).ToString();
        }

        /// <summary>
        /// Returns the name of the first key property of the entity set's element type, or null
        /// when there are no key properties. A composite key gives only its first member.
        /// </summary>
        private string GetPrimaryKeyName(ObjectStateEntry stateEntry)
        {
            if (stateEntry.EntitySet.ElementType == null || stateEntry.EntitySet.ElementType.KeyProperties == null || stateEntry.EntitySet.ElementType.KeyProperties.Count == 0)
            {
                return null;
            }

            return stateEntry.EntitySet.ElementType.KeyProperties.FirstOrDefault().Name;
        }

        /// <summary>
        /// Returns the first key value as a string, or null when the key, its values or the first
        /// member is missing.
        /// </summary>
        private string GetPrimaryKeyValue(ObjectStateEntry stateEntry)
        {
            if (stateEntry.EntityKey == null || stateEntry.EntityKey.EntityKeyValues == null)
            {
                return null;
            }

            var keyMember = stateEntry.EntityKey.EntityKeyValues.FirstOrDefault();
            if (keyMember == null)
            {
                return null;
            }

            return keyMember.Value.ToString();
        }

        /// <summary>
        /// Walks every column of whichever record is present. DBNull is turned into null, and a
        /// column is recorded only when Compare finds the two values different. For example, Name
        /// going from "A" to "B" while Age stays 30 gives Previous {Name:"A"} and Current
        /// {Name:"B"}. When one side is null, the missing side counts as null, so a column with a
        /// null value, or the default value of a value-type column, is left out.
        /// </summary>
        private ModifiedProperties GetModifiedProperties(IDataRecord previous, IDataRecord current)
        {

            if (previous == null && current == null)
            {
                // With neither record present there is no field count to read.
                throw new ArgumentNullException("previous && current");
            }

            ModifiedProperties result = new ModifiedProperties();

            var fieldCount = previous != null ? previous.FieldCount : current.FieldCount;

            for (int i = 0; i < fieldCount; i++)
            {
                var type = previous != null ? previous.GetFieldType(i) : current.GetFieldType(i);
                var name = previous != null ? previous.GetName(i) : current.GetName(i);

                var originalValue = previous != null ? previous.GetValue(i) : null;
                if (originalValue == DBNull.Value) originalValue = null;

                var currentValue = current != null ? current.GetValue(i) : null;
                if (currentValue == DBNull.Value) currentValue = null;

                if (Compare(type, originalValue, currentValue) != 0)
                {
                    // When both records exist, the same names go into Previous and Current.
                    if (previous != null) result.Previous.Add(name, originalValue);
                    if (current != null) result.Current.Add(name, currentValue);
                }
            }

            return result;
        }

        /// <summary>
        /// Column types are known only at run time, so Comparer&lt;type&gt;.Default is built by
        /// reflection. The result is negative, zero or positive as x sorts before, equal to or
        /// after y. Invoke passes a null argument to a value-type comparer as that type's default
        /// value.
        /// </summary>
        private int Compare(Type type, object x, object y)
        {
            var comparerType = typeof(Comparer<>).MakeGenericType(type);
            var comparer = comparerType.GetProperty("Default", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).GetValue(null, null);

            return (int)comparer.GetType().GetMethod("Compare").Invoke(comparer, new object[] { x, y });
        }
    }
}
