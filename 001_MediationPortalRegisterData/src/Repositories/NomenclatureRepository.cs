/*
 * Reads and writes nomenclature data with Dapper over SQL Server. The catalogue table
 * dbo.tbl_Nomenclature maps each GUID to the name of a data table. Callers resolve that name and
 * pass it to the item methods, which splice it into the SQL inside brackets; values travel as
 * parameters. Each public method opens and disposes its own connection from the injected factory.
 * Each create or update runs two statements: the change to the data table, then a row in
 * dbo.log_DBContextLog holding text old and new values in JSON shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MediationPortal.RegisterData.Factories;
using Dapper;
using MediationPortal.RegisterData.Models;

namespace MediationPortal.RegisterData.Repositories
{
    public class NomenclatureRepository :INomenclatureRepository
    {
        /// <summary>
        /// Only the constructor that takes a factory sets this field. With the parameterless
        /// constructor it stays null, so any data method would fail on first use.
        /// </summary>
        private readonly IConnectionFactory _connectionFactory;

        /// <summary>
        /// COL_LENGTH returns NULL when the Code column, or the table itself, is not found. The
        /// batch therefore always yields one row holding 1 or 0, which Dapper maps to true or
        /// false.
        /// </summary>
        private const string HAS_CODE_COLUMN = @"IF COL_LENGTH(@TableName, 'Code') IS NOT NULL
                                         BEGIN
                                             select 1
                                         END
                                         ELSE
                                         BEGIN
	                                         select 0
                                         END";


        public NomenclatureRepository()
        {
        }

        public NomenclatureRepository(IConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        /// <summary>
        /// Doubles every closing bracket so that a name spliced into dbo.[...] stays one bracketed
        /// identifier. For example, a]b becomes a]]b. A null name passes through as null.
        /// </summary>
        private static string EscapeIdentifier(string tableName)
        {
            return tableName == null ? null : tableName.Replace("]", "]]");
        }

        /// <summary>
        /// Returns the visible catalogue entries sorted by display title, or an empty list if none
        /// are visible. HasCodeColumn is not selected, so it stays false on every result.
        /// </summary>
        public List<NomenclatureMetadataServiceModel> GetNomenclatureHeaders()
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                return connection.Query<NomenclatureMetadataServiceModel>
                    (@"SELECT n.GUID, n.TitleToBeDisplayed, n.TableName 
                                                                                 FROM dbo.tbl_Nomenclature AS n 
                                                                                 WHERE n.IsVisible = 1
                                                                                 ORDER BY n.TitleToBeDisplayed ASC")
                                                                    .ToList();
            }
        }

        /// <summary>
        /// Opens a connection of its own, so when it is called from inside another method two
        /// connections are open at once. The name goes to COL_LENGTH as a parameter, as given and
        /// unescaped, and First reads the single 0/1 row.
        /// </summary>
        public bool TableHasCodeColumn(string tableName)
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                return connection.Query<bool>(HAS_CODE_COLUMN, new { TableName = tableName }).First();
            }

        }

        public List<NomenclatureServiceModel> GetNomenclatureItems(Guid guid)
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                // ElementAt(0) throws when the GUID has no catalogue row, so an unknown id fails
                // instead of returning an empty list. ToString also throws if the stored TableName
                // is NULL.
                string tableName = connection.Query<string>(@"SELECT n.TableName 
                                                                 FROM dbo.tbl_Nomenclature AS n
                                                                 WHERE n.GUID = @Guid", new { Guid = guid }).ToList().ElementAt(0).ToString();
                // The table's schema picks the sort: Code ascending when the table has a Code
                // column, otherwise Name descending. SELECT * columns map by name onto the model,
                // and properties with no matching column keep their defaults.
                if (TableHasCodeColumn(tableName))
                {
                    return connection.Query<NomenclatureServiceModel>($"SELECT * FROM dbo.[{EscapeIdentifier(tableName)}] as t ORDER BY t.Code ASC")
                                                                        .ToList();

                }
                else
                {
                    return connection.Query<NomenclatureServiceModel>($"SELECT * FROM dbo.[{EscapeIdentifier(tableName)}] as t ORDER BY t.Name DESC")
                                                                        .ToList();
                }

            }
        }

        /// <summary>
        /// The caller's HasCodeColumn flag picks the column list that is written and logged; the
        /// table's schema is not checked here. Query&lt;string&gt; is used only to execute the
        /// statements, and its results are discarded.
        /// </summary>
        public void CreateNomenclature(NomenclatureServiceModel item, string tableName, string userId)
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                if (item.HasCodeColumn)
                {
                    // The row's GUID is taken from item as it is; nothing here generates one.
                    connection.Query<string>(string.Format(@"INSERT INTO dbo.[{0}] (GUID, Name, Code, IsActive)
                                                 VALUES (@GUID, @Name, @Code, @IsActive)", EscapeIdentifier(tableName)), new { item.GUID, item.Name, item.Code, item.IsActive });
                    // For an addition the log row stores the literal '{}' as OldValue and 'Added'
                    // as ActionType, and ActionTable holds the unescaped name. The timestamp is
                    // UTC text with no offset, and a null or empty userId is stored as NULL.
                    // Doubled braces in NewValue become literal braces, giving for example
                    // {"GUID":"<item guid>","Name":"Fees","Code":"C1" ,"IsActive":"True"}, where
                    // the bool prints as True or False.
                    connection.Query<string>(@"INSERT INTO dbo.[log_DBContextLog] (ActionTable, Timestamp, UserID, OldValue, NewValue, ActionType)
                                                 VALUES (
                                                          @ActionTable, 
                                                          @Timestamp, 
                                                          @UserID, 
                                                          '{}', 
                                                          @NewValue,
                                                          'Added'
                                                        )", new
                    {
                        ActionTable = tableName,
                        Timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss"),
                        UserID = !string.IsNullOrEmpty(userId) ? userId : null,
                        NewValue = string.Format(@"{{""GUID"":""{0}"",""Name"":""{1}"",""Code"":""{2}"" ,""IsActive"":""{3}""}}", item.GUID, item.Name, item.Code, item.IsActive)
                    });
                }
                else
                {
                    // Same as the Code branch, except that the Code column is neither written nor
                    // logged, so item.Code is ignored.
                    connection.Query<string>(string.Format(@"INSERT INTO dbo.[{0}] (GUID, Name, IsActive)
                                                 VALUES (@GUID, @Name, @IsActive)", EscapeIdentifier(tableName)), new { item.GUID, item.Name, item.IsActive });

                    // The NewValue text drops the Code key, giving for example {"GUID":"<item
                    // guid>","Name":"Fees","IsActive":"False"}.
                    connection.Query<string>(@"INSERT INTO dbo.[log_DBContextLog] (ActionTable, Timestamp, UserID, OldValue, NewValue, ActionType)
                                                 VALUES (
                                                          @ActionTable, 
                                                          @Timestamp, 
                                                          @UserID, 
                                                          '{}', 
                                                          @NewValue,
                                                          'Added'
                                                        )", new
                    {
                        ActionTable = tableName,
                        Timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss"),
                        UserID = !string.IsNullOrEmpty(userId) ? userId : null,
                        NewValue = string.Format(@"{{""GUID"":""{0}"",""Name"":""{1}"",""IsActive"":""{2}""}}", item.GUID, item.Name, item.IsActive)
                    });
                }
            }
        }

        /// <summary>
        /// itemDB supplies the key and the old values, and item supplies the new values and the
        /// HasCodeColumn flag. The row is located by itemDB.GUID, and both objects feed the log.
        /// </summary>
        public void UpdateNomenclature(NomenclatureServiceModel itemDB, NomenclatureServiceModel item, string tableName, string userId)
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                if (item.HasCodeColumn)
                {
                    // Only Name, Code and IsActive change; the GUID column is never written. If no
                    // row matches, nothing is updated, but the log row below is still inserted.
                    connection.Query<string>(string.Format(@"UPDATE dbo.[{0}]
                                                 SET Name = @Name, Code = @Code, IsActive = @IsActive 
                                                 WHERE GUID = @GUID", EscapeIdentifier(tableName)), new { item.Name, item.Code, item.IsActive, itemDB.GUID });
                    // Logged as 'Modified'. OldValue is built from itemDB and NewValue from item
                    // in the same key order, so the two texts line up key by key.
                    connection.Query<string>(@"INSERT INTO dbo.[log_DBContextLog] (ActionTable, Timestamp, UserID, OldValue, NewValue, ActionType)
                                                 VALUES (
                                                          @ActionTable, 
                                                          @Timestamp, 
                                                          @UserID, 
                                                          @OldValue, 
                                                          @NewValue,
                                                          'Modified'
                                                        )", new
                    {
                        ActionTable = tableName,
                        Timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss"),
                        UserID = !string.IsNullOrEmpty(userId) ? userId : null,
                        OldValue = string.Format(@"{{""GUID"":""{0}"",""Name"":""{1}"",""Code"":""{2}"" ,""IsActive"":""{3}""}}", itemDB.GUID, itemDB.Name, itemDB.Code, itemDB.IsActive),
                        NewValue = string.Format(@"{{""GUID"":""{0}"",""Name"":""{1}"",""Code"":""{2}"" ,""IsActive"":""{3}""}}", item.GUID, item.Name, item.Code, item.IsActive)
                    });
                }
                else
                {
                    // Without a Code column only Name and IsActive are set, again keyed on
                    // itemDB.GUID.
                    connection.Query<string>(string.Format(@"UPDATE dbo.[{0}]
                                                 SET Name = @Name, IsActive = @IsActive 
                                                 WHERE GUID = @GUID", EscapeIdentifier(tableName)), new { item.Name, item.IsActive, itemDB.GUID });
                    // Same log entry as above, minus the Code key in both the old and the new
                    // values.
                    connection.Query<string>(@"INSERT INTO dbo.[log_DBContextLog] (ActionTable, Timestamp, UserID, OldValue, NewValue, ActionType)
                                                 VALUES (
                                                          @ActionTable, 
                                                          @Timestamp, 
                                                          @UserID, 
                                                          @OldValue, 
                                                          @NewValue,
                                                          'Modified'
                                                        )", new
                    {
                        ActionTable = tableName,
                        Timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss"),
                        UserID = !string.IsNullOrEmpty(userId) ? userId : null,
                        OldValue = string.Format(@"{{""GUID"":""{0}"",""Name"":""{1}"", ""IsActive"":""{2}""}}", itemDB.GUID, itemDB.Name, itemDB.IsActive),
                        NewValue = string.Format(@"{{""GUID"":""{0}"",""Name"":""{1}"", ""IsActive"":""{2}""}}", item.GUID, item.Name, item.IsActive)
                    });
                }
            }
        }

        /// <summary>
        /// Only GUID and TableName are selected, so TitleToBeDisplayed stays null and HasCodeColumn
        /// stays false; the flag comes from TableHasCodeColumn. ElementAt(0) throws for an unknown
        /// GUID.
        /// </summary>
        public NomenclatureMetadataServiceModel GetMetadata(Guid guid)
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                return connection.Query<NomenclatureMetadataServiceModel>(
                                                @"
                                                SELECT n.GUID, n.TableName 
                                                FROM dbo.tbl_Nomenclature AS n 
                                                WHERE n.GUID = @Guid", new { Guid = guid }).ToList().ElementAt(0);
            }
        }

        /// <summary>
        /// Same lookup as at the start of GetNomenclatureItems. It throws for an unknown GUID or
        /// for a NULL TableName.
        /// </summary>
        public string GetTableName(Guid guid)
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                return connection.Query<string>(@"SELECT n.TableName FROM dbo.tbl_Nomenclature AS n WHERE n.GUID = @Guid", new { Guid = guid }).ToList().ElementAt(0).ToString();
            }
        }

        /// <summary>
        /// Unlike the catalogue lookups, an unknown GUID here yields null through FirstOrDefault
        /// instead of an exception.
        /// </summary>
        public NomenclatureServiceModel GetNomenclatureItem(string tableName, Guid guid)
        {
            using (IDbConnection connection = _connectionFactory.GetConnection)
            {
                return connection.Query<NomenclatureServiceModel>(string.Format(@"SELECT * FROM dbo.[{0}] AS t WHERE t.GUID = @Guid", EscapeIdentifier(tableName)), new { Guid = guid }).ToList().FirstOrDefault();
            }
        }
    }
}
