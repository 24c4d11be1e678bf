using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SqliteExtensions.SimpleOrm
{
    /// <summary>
    /// Maps rows to objects and back. The table is the class name and the columns are its public
    /// properties, matched by name. The key is the [AutoIncrementPrimaryKey] property, else "id",
    /// else the table's primary key; a row of a table without one (a link row) is matched on every
    /// column. Parameters are the public properties of an object, each bound as "@Name".
    /// </summary>
    public static class SimpleOrmExtensions
    {
        public static List<T> Query<T>(this SqliteCommand command, string query)
        {
            return command.Query<T>(query, null);
        }

        public static List<T> Query<T>(this SqliteCommand command, string query, object parameters)
        {
            // Case-insensitive so that a column named "ID" still fills a property named "Id".
            var properties = getColumns(typeof(T)).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            var rows = new List<T>();

            prepare(command, query, parameters);
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Needs a public parameterless constructor; each row gets a fresh object.
                    var row = Activator.CreateInstance<T>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // NULL and columns without a property leave the property's default.
                        if (!reader.IsDBNull(i) && properties.TryGetValue(reader.GetName(i), out var property))
                        {
                            property.SetValue(row, readValue(reader, i, property.PropertyType));
                        }
                    }
                    rows.Add(row);
                }
            }
            // Runs after the reader is disposed, so the command is left empty for the next caller.
            command.Parameters.Clear();

            return rows;
        }

        /// <summary>
        /// The first column of the first row, e.g. a COUNT(*); default(T) when there is none.
        /// </summary>
        public static T QuerySingle<T>(this SqliteCommand command, string query)
        {
            return command.QuerySingle<T>(query, null);
        }

        public static T QuerySingle<T>(this SqliteCommand command, string query, object parameters)
        {
            prepare(command, query, parameters);
            var value = command.ExecuteScalar();
            command.Parameters.Clear();

            // ExecuteScalar gives null when the query returns no row and DBNull when the first
            // column is NULL; both become default(T).
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            // ChangeType rather than a cast because SQLite integers arrive as long: with T = int?,
            // a COUNT(*) of 3L becomes int 3, then boxes into int?.
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }

        public static T QuerySingle<T>(this SqliteConnection connection, string query, object parameters)
        {
            using (var command = connection.CreateCommand())
            {
                return command.QuerySingle<T>(query, parameters);
            }
        }

        public static void Insert<T>(this SqliteCommand command, T entity)
        {
            command.Insert(entity, typeof(T));
        }

        public static void Insert(this SqliteCommand command, object entity, Type entityType)
        {
            // Only the first property with the attribute counts; it is kept out of the column list
            // below.
            var autoIncrementKey = getColumns(entityType).FirstOrDefault(p => p.IsDefined(typeof(AutoIncrementPrimaryKeyAttribute)));
            var columns = getColumns(entityType).Where(p => p != autoIncrementKey).ToList();

            command.Parameters.Clear();
            // For a class Item with an auto-increment Id and a Name this gives INSERT INTO "Item"
            // ("Name") VALUES (@Name).
            command.CommandText = "INSERT INTO " + quote(entityType.Name) + " (" + string.Join(", ", columns.Select(p => quote(p.Name))) +
                ") VALUES (" + string.Join(", ", columns.Select(p => "@" + p.Name)) + ")";
            addParameters(command, entity, columns);

            if (autoIncrementKey == null)
            {
                command.ExecuteNonQuery();
            }
            else
            {
                // Both statements run in one call on the same connection, so last_insert_rowid is
                // the row just inserted.
                command.CommandText += "; SELECT last_insert_rowid();";
                // The rowid comes back as a long and is converted to the key's type, e.g. 42L into
                // an int Id of 42.
                autoIncrementKey.SetValue(entity, Convert.ChangeType(command.ExecuteScalar(), autoIncrementKey.PropertyType, CultureInfo.InvariantCulture));
            }
            command.Parameters.Clear();
        }

        public static void InsertMany<T>(this SqliteCommand command, IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                command.Insert(entity, typeof(T));
            }
        }

        public static void Update<T>(this SqliteCommand command, T entity)
        {
            command.Update(entity, typeof(T));
        }

        /// <summary>
        /// Writes every column but the key. A link row is all key, so there is nothing to write.
        /// </summary>
        public static void Update(this SqliteCommand command, object entity, Type entityType)
        {
            var key = GetKeyProperties(command, entityType);
            // When the key is every column, as for a link row, nothing is left and the method
            // returns without a statement.
            var columns = getColumns(entityType).Except(key).ToList();
            if (columns.Count == 0)
            {
                return;
            }

            command.Parameters.Clear();
            // For Item this gives UPDATE "Item" SET "Name" = @Name WHERE "Id" IS @Id.
            command.CommandText = "UPDATE " + quote(entityType.Name) + " SET " + string.Join(", ", columns.Select(p => quote(p.Name) + " = @" + p.Name)) + where(key);
            // The key is bound too because the WHERE clause uses it; names cannot clash since the
            // key was removed from columns.
            addParameters(command, entity, columns.Concat(key));
            command.ExecuteNonQuery();
            command.Parameters.Clear();
        }

        public static void UpdateMany<T>(this SqliteCommand command, IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                command.Update(entity, typeof(T));
            }
        }

        public static void Delete<T>(this SqliteCommand command, T entity)
        {
            command.Delete(entity, typeof(T));
        }

        public static void Delete(this SqliteCommand command, object entity, Type entityType)
        {
            var key = GetKeyProperties(command, entityType);

            command.Parameters.Clear();
            // A link row A_B with columns AId and BId gives DELETE FROM "A_B" WHERE "AId" IS @AId
            // AND "BId" IS @BId.
            command.CommandText = "DELETE FROM " + quote(entityType.Name) + where(key);
            addParameters(command, entity, key);
            command.ExecuteNonQuery();
            command.Parameters.Clear();
        }

        public static void DeleteMany<T>(this SqliteCommand command, IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                command.Delete(entity, typeof(T));
            }
        }

        /// <summary>
        /// The properties that identify a row of the entity's table (see the class summary).
        /// </summary>
        internal static List<PropertyInfo> GetKeyProperties(SqliteCommand command, Type entityType)
        {
            var columns = getColumns(entityType);
            // The attribute wins over a property named id, which matches in any case; either way
            // the database is not touched.
            var key = columns.FirstOrDefault(p => p.IsDefined(typeof(AutoIncrementPrimaryKeyAttribute)))
                ?? columns.FirstOrDefault(p => p.Name.Equals("id", StringComparison.OrdinalIgnoreCase));
            if (key != null)
            {
                return new List<PropertyInfo> { key };
            }

            var primaryKey = new List<string>();
            // This clears the caller's parameters and replaces its text.
            command.Parameters.Clear();
            // table_info returns one row per column; pk is the column's 1-based position in the
            // primary key, or 0 when it is not part of it.
            command.CommandText = "PRAGMA table_info(" + quote(entityType.Name) + ")";
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (reader.GetInt32(reader.GetOrdinal("pk")) > 0)
                    {
                        primaryKey.Add(reader.GetString(reader.GetOrdinal("name")));
                    }
                }
            }

            // Key columns with no matching property are dropped, and the result keeps property
            // order, not key order.
            var keyColumns = columns.Where(p => primaryKey.Contains(p.Name, StringComparer.OrdinalIgnoreCase)).ToList();
            // With no primary key, or none that maps to a property, the row is matched on every
            // column.
            return keyColumns.Count > 0 ? keyColumns : columns;
        }

        private static List<PropertyInfo> getColumns(Type entityType)
        {
            return entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .ToList();
        }

        private static string quote(string name)
        {
            // Double quotes make SQLite read the name as an identifier, so a class named like a
            // keyword, such as Order, still works.
            return "\"" + name + "\"";
        }

        /// <summary>
        /// IS instead of = so that a NULL column of a link row still matches.
        /// </summary>
        private static string where(IEnumerable<PropertyInfo> key)
        {
            // The leading space lets the clause be appended straight after a table name or SET
            // list.
            return " WHERE " + string.Join(" AND ", key.Select(p => quote(p.Name) + " IS @" + p.Name));
        }

        private static void prepare(SqliteCommand command, string query, object parameters)
        {
            command.Parameters.Clear();
            command.CommandText = query;
            if (parameters != null)
            {
                // Every public property of the object becomes "@Name", so new { id = 5 } binds @id
                // to 5.
                addParameters(command, parameters, parameters.GetType().GetProperties());
            }
        }

        private static void addParameters(SqliteCommand command, object values, IEnumerable<PropertyInfo> properties)
        {
            foreach (var property in properties)
            {
                var value = property.GetValue(values, null);
                // A Guid is stored as its text, as every id column holds it.
                command.Parameters.Add(new SqliteParameter("@" + property.Name, value is Guid ? value.ToString() : value ?? DBNull.Value));
            }
        }

        private static object readValue(SqliteDataReader reader, int ordinal, Type propertyType)
        {
            // Reads a nullable property's underlying type; the boxed value is accepted by SetValue
            // on the nullable property.
            var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (type == typeof(Guid))
            {
                // Reads back the text form that addParameters stores for a Guid.
                return reader.GetGuid(ordinal);
            }
            if (type == typeof(DateTime))
            {
                return reader.GetDateTime(ordinal);
            }
            if (type == typeof(bool))
            {
                // SQLite stores booleans as integers, so 0 reads as false and any other value as
                // true.
                return reader.GetBoolean(ordinal);
            }
            // Other types are converted, e.g. an INTEGER 7L into an int property as 7.
            return Convert.ChangeType(reader.GetValue(ordinal), type, CultureInfo.InvariantCulture);
        }
    }
}
