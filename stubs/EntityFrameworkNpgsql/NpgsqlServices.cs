// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served here); it replaces SQL Server's
// provider under the portal's model. It keeps what SQL Server gave the code: text is citext, so comparisons
// ignore case; ascending orderings put NULLs first; and every reader is buffered, so that several can be open
// on one connection. Values go to the server as parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Xml;
using Npgsql;
using NpgsqlTypes;

namespace EntityFrameworkNpgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return new SqlGenerator().Generate(commandTree);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // A fixed token, where Npgsql's Entity Framework 6 provider reads the server's version
            // from the connection.
            return "15";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest();
        }

        internal static NpgsqlDbType DbType(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.String: return NpgsqlDbType.Citext;
                case PrimitiveTypeKind.Guid: return NpgsqlDbType.Uuid;
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.Int16: return NpgsqlDbType.Smallint;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Int64: return NpgsqlDbType.Bigint;
                case PrimitiveTypeKind.DateTime: return NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.Decimal: return NpgsqlDbType.Numeric;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.Single: return NpgsqlDbType.Real;
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                default: throw new NotSupportedException("PostgreSQL type for " + kind);
            }
        }

        internal static string StoreTypeName(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.String: return "citext";
                case PrimitiveTypeKind.Guid: return "uuid";
                case PrimitiveTypeKind.Boolean: return "bool";
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.Int16: return "int2";
                case PrimitiveTypeKind.Int32: return "int4";
                case PrimitiveTypeKind.Int64: return "int8";
                case PrimitiveTypeKind.DateTime: return "timestamp";
                case PrimitiveTypeKind.Decimal: return "numeric";
                case PrimitiveTypeKind.Double: return "float8";
                case PrimitiveTypeKind.Single: return "float4";
                case PrimitiveTypeKind.Binary: return "bytea";
                default: throw new NotSupportedException("PostgreSQL type for " + kind);
            }
        }
    }

    public class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public NpgsqlProviderManifest()
            : base(XmlReader.Create(typeof(NpgsqlProviderManifest).Assembly.GetManifestResourceStream("EntityFrameworkNpgsql.ProviderManifest.xml")))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            return Usage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind), storeType);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var name = NpgsqlServices.StoreTypeName(((PrimitiveType)edmType.EdmType).PrimitiveTypeKind);
            return Usage(GetStoreTypes().First(t => t.Name == name), edmType);
        }

        /// <summary>
        /// The type with the facets of the same type in the other space.
        /// </summary>
        private static TypeUsage Usage(PrimitiveType type, TypeUsage other)
        {
            switch (type.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String: return TypeUsage.CreateStringTypeUsage(type, true, false);
                case PrimitiveTypeKind.Binary: return TypeUsage.CreateBinaryTypeUsage(type, false);
                case PrimitiveTypeKind.Decimal: return TypeUsage.CreateDecimalTypeUsage(type, Facet(other, "Precision", (byte)18), Facet(other, "Scale", (byte)2));
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDateTimeTypeUsage(type, null);
                default: return TypeUsage.CreateDefaultTypeUsage(type);
            }
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every information type throws here, where Npgsql's Entity Framework 6 provider
            // manifest returns its store schema definition and mapping.
            throw new NotSupportedException(informationType);
        }

        private static byte Facet(TypeUsage type, string name, byte fallback)
        {
            Facet facet;
            return type.Facets.TryGetValue(name, false, out facet) && facet.Value is byte ? (byte)facet.Value : fallback;
        }
    }

    /// <summary>
    /// The SQL of one command tree and its parameters; each execution gets a fresh buffering command.
    /// </summary>
    internal class NpgsqlCommandDefinition : DbCommandDefinition
    {
        private readonly string sql;
        private readonly List<NpgsqlParameter> parameters;
        private readonly Type[] columnTypes;

        public NpgsqlCommandDefinition(string sql, List<NpgsqlParameter> parameters, Type[] columnTypes)
        {
            this.sql = sql;
            this.parameters = parameters;
            this.columnTypes = columnTypes;
        }

        public override DbCommand CreateCommand()
        {
            var command = new NpgsqlCommand(sql);
            foreach (var parameter in parameters)
            {
                command.Parameters.Add(parameter.Clone());
            }
            return new BufferingCommand(command, columnTypes);
        }
    }

    /// <summary>
    /// An Npgsql command whose reader holds all rows in memory, so the connection is free for the next
    /// command while EF still reads (lazy loading inside a loop).
    /// </summary>
    internal class BufferingCommand : DbCommand
    {
        private readonly NpgsqlCommand inner;
        private readonly Type[] columnTypes;

        public BufferingCommand(NpgsqlCommand inner, Type[] columnTypes)
        {
            this.inner = inner;
            this.columnTypes = columnTypes;
        }

        public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
        protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (NpgsqlConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (NpgsqlTransaction)value; } }
        public override void Cancel() { inner.Cancel(); }
        /// <summary>
        /// Does nothing here, where NpgsqlCommand.Prepare prepares the statement on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
        public override int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { return inner.ExecuteScalar(); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // With CloseConnection removed, closing the returned reader does not close the
            // connection, as an Npgsql reader asked for that behaviour would; SequentialAccess is
            // dropped because all rows are read into memory.
            using (var reader = inner.ExecuteReader(behavior & ~CommandBehavior.SequentialAccess & ~CommandBehavior.CloseConnection))
            {
                return new BufferedReader(reader, columnTypes);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    internal class BufferedReader : DbDataReader
    {
        private readonly string[] names;
        private readonly Type[] types;
        private readonly List<object[]> rows = new List<object[]>();
        private readonly int recordsAffected;
        private int current = -1;
        private bool closed;

        public BufferedReader(DbDataReader reader, Type[] expected)
        {
            names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
            types = Enumerable.Range(0, reader.FieldCount)
                .Select(i => expected != null && i < expected.Length && expected[i] != null ? expected[i] : reader.GetFieldType(i)).ToArray();
            while (reader.Read())
            {
                var row = new object[names.Length];
                reader.GetValues(row);
                for (int i = 0; i < row.Length; i++)
                {
                    // Each value is converted to the type the command expects for its column, for
                    // example a Guid parsed from text or a number through ChangeType, where an
                    // Npgsql reader returns the provider's own type.
                    row[i] = Convert(row[i], types[i]);
                }
                rows.Add(row);
            }
            recordsAffected = reader.RecordsAffected;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull || type.IsInstanceOfType(value)) return value;
            if (type == typeof(Guid)) return Guid.Parse(value.ToString());
            if (type == typeof(string)) return value.ToString();
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override bool Read() { return ++current < rows.Count; }
        /// <summary>
        /// Always false, so only the first result set is kept, where an Npgsql reader moves through
        /// every result set of a batch.
        /// </summary>
        public override bool NextResult() { return false; }
        /// <summary>
        /// Close only sets a flag and the rows stay readable, where a closed Npgsql reader throws
        /// on Read.
        /// </summary>
        public override void Close() { closed = true; }
        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return names.Length; } }
        public override bool HasRows { get { return rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return recordsAffected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override string GetName(int ordinal) { return names[ordinal]; }
        /// <summary>
        /// An unknown name gives -1 here, where Npgsql throws IndexOutOfRangeException.
        /// </summary>
        public override int GetOrdinal(string name) { return Array.IndexOf(names, name); }
        public override Type GetFieldType(int ordinal) { return types[ordinal]; }
        /// <summary>
        /// Gives the CLR type's name, such as Int32, where Npgsql gives the PostgreSQL type name,
        /// such as integer.
        /// </summary>
        public override string GetDataTypeName(int ordinal) { return types[ordinal].Name; }
        public override object GetValue(int ordinal) { return rows[current][ordinal]; }
        public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, names.Length);
            Array.Copy(rows[current], values, count);
            return count;
        }

        private T Get<T>(int ordinal) { return (T)Convert(GetValue(ordinal), typeof(T)); }
        public override bool GetBoolean(int ordinal) { return Get<bool>(ordinal); }
        public override byte GetByte(int ordinal) { return Get<byte>(ordinal); }
        public override char GetChar(int ordinal) { return Get<char>(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return Get<DateTime>(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Get<decimal>(ordinal); }
        public override double GetDouble(int ordinal) { return Get<double>(ordinal); }
        public override float GetFloat(int ordinal) { return Get<float>(ordinal); }
        public override Guid GetGuid(int ordinal) { return Get<Guid>(ordinal); }
        public override short GetInt16(int ordinal) { return Get<short>(ordinal); }
        public override int GetInt32(int ordinal) { return Get<int>(ordinal); }
        public override long GetInt64(int ordinal) { return Get<long>(ordinal); }
        public override string GetString(int ordinal) { return Get<string>(ordinal); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var bytes = (byte[])GetValue(ordinal);
            if (buffer == null) return bytes.Length;
            int count = (int)Math.Min(length, bytes.Length - dataOffset);
            Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var chars = GetString(ordinal).ToCharArray();
            if (buffer == null) return chars.Length;
            int count = (int)Math.Min(length, chars.Length - dataOffset);
            Array.Copy(chars, dataOffset, buffer, bufferOffset, count);
            return count;
        }
    }
}
