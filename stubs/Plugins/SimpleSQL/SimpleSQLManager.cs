// Stand-in for SimpleSQL's SimpleSQLManager, handing on to Microsoft.Data.Sqlite. Its databaseFile is a text
// asset of SQL from which the working file under Application.persistentDataPath is built when it is missing
// (or always, with overwriteIfExists), as SimpleSQL copies its packed database to a working file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace SimpleSQL
{
    public class SimpleSQLManager : MonoBehaviour
    {
        public TextAsset databaseFile;
        public bool overwriteIfExists;
        public bool changeWorkingName;
        public string workingName = string.Empty;

        private SqliteConnection m_connection;
        private bool m_inTransaction;

        public bool IsInTransaction { get { return m_inTransaction; } }

        public string WorkingPath
        {
            get { return Path.Combine(Application.persistentDataPath, changeWorkingName ? workingName.Trim() : databaseFile.name + ".bytes"); }
        }

        // Opens the working file, building it from the SQL asset first when it is missing.
        public void Initialize(bool forceReinitialization)
        {
            if (m_connection != null && !forceReinitialization)
            {
                return;
            }
            Close();
            string path = WorkingPath;
            bool build = overwriteIfExists || !File.Exists(path);
            if (build && File.Exists(path))
            {
                File.Delete(path);
            }
            m_connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            m_connection.Open();
            if (build)
            {
                try
                {
                    using (SqliteCommand command = m_connection.CreateCommand())
                    {
                        command.CommandText = "BEGIN;" + databaseFile.text + ";COMMIT;";
                        command.ExecuteNonQuery();
                    }
                }
                catch
                {
                    Close();
                    File.Delete(path);
                    throw;
                }
            }
        }

        public void Close()
        {
            if (m_connection != null)
            {
                m_connection.Close();
                m_connection.Dispose();
                m_connection = null;
            }
            m_inTransaction = false;
        }

        private void OnDestroy()
        {
            Close();
        }

        #region Transactions
        // A transaction already begun takes in the inner ones; Commit ends it.
        public void BeginTransaction()
        {
            if (!m_inTransaction)
            {
                Execute("BEGIN TRANSACTION");
                m_inTransaction = true;
            }
        }

        public void Commit()
        {
            if (m_inTransaction)
            {
                m_inTransaction = false;
                Execute("COMMIT");
            }
        }
        #endregion

        #region Queries
        public int Execute(string query, params object[] args)
        {
            using (SqliteCommand command = CreateCommand(query, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        public List<T> Query<T>(string query, params object[] args)
        {
            List<T> result = new List<T>();
            TableMapping map = TableMapping.Get(typeof(T));
            using (SqliteCommand command = CreateCommand(query, args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                TableMapping.Column[] columns = new TableMapping.Column[reader.FieldCount];
                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i] = map.Find(reader.GetName(i));
                }
                while (reader.Read())
                {
                    T row = (T)Activator.CreateInstance(typeof(T), true);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        if (columns[i] != null && !reader.IsDBNull(i))
                        {
                            columns[i].Set(row, reader.GetValue(i));
                        }
                    }
                    result.Add(row);
                }
            }
            return result;
        }

        public T QueryFirstRecord<T>(out bool recordExists, string query, params object[] args)
        {
            List<T> rows = Query<T>(query, args);
            recordExists = rows.Count > 0;
            return recordExists ? rows[0] : default(T);
        }

        public SimpleDataTable QueryGeneric(string query, params object[] args)
        {
            SimpleDataTable table = new SimpleDataTable();
            using (SqliteCommand command = CreateCommand(query, args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.columns.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    SimpleDataRow row = new SimpleDataRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row.fields.Add(reader.IsDBNull(i) ? null : reader.GetValue(i));
                    }
                    table.rows.Add(row);
                }
            }
            return table;
        }

        public TableQuery<T> Table<T>()
        {
            // This reads every row of the table at once, and the later Where filters them in
            // memory with a plain delegate; SimpleSQL's Table<T> is deferred and turns Where
            // expressions into SQL, so here a large table always costs a full read.
            return new TableQuery<T>(Query<T>("SELECT * FROM \"" + TableMapping.Get(typeof(T)).Name + "\""));
        }
        #endregion

        #region Objects
        public int CreateTable<T>()
        {
            TableMapping map = TableMapping.Get(typeof(T));
            List<string> columns = new List<string>();
            foreach (TableMapping.Column column in map.Columns)
            {
                columns.Add("\"" + column.Name + "\" " + column.SqlType + (column.IsPrimaryKey ? " PRIMARY KEY" : string.Empty) + (column.IsAutoIncrement ? " AUTOINCREMENT" : string.Empty));
            }
            int result = Execute(string.Format("CREATE TABLE IF NOT EXISTS \"{0}\" ({1})", map.Name, string.Join(", ", columns.ToArray())));
            foreach (TableMapping.Column column in map.Columns)
            {
                if (column.IsIndexed)
                {
                    Execute(string.Format("CREATE INDEX IF NOT EXISTS \"{0}_{1}\" ON \"{0}\" (\"{1}\")", map.Name, column.Name));
                }
            }
            return result;
        }

        public int Insert(object obj)
        {
            return Insert(obj, string.Empty);
        }

        // extra: "OR REPLACE" and the like; a replace writes the primary key too.
        public int Insert(object obj, string extra)
        {
            TableMapping map = TableMapping.Get(obj.GetType());
            bool replace = string.Compare(extra, "OR REPLACE", StringComparison.OrdinalIgnoreCase) == 0;
            List<string> names = new List<string>(), marks = new List<string>();
            List<object> values = new List<object>();
            foreach (TableMapping.Column column in map.Columns)
            {
                if (replace || !column.IsAutoIncrement)
                {
                    names.Add("\"" + column.Name + "\"");
                    marks.Add("?");
                    values.Add(column.Get(obj));
                }
            }
            int count = Execute(string.Format("INSERT {0} INTO \"{1}\" ({2}) VALUES ({3})", extra, map.Name, string.Join(",", names.ToArray()), string.Join(",", marks.ToArray())), values.ToArray());
            if (count > 0 && map.Key != null && map.Key.IsAutoIncrement)
            {
                map.Key.Set(obj, QueryGeneric("SELECT last_insert_rowid()").rows[0][0]);
            }
            return count;
        }

        /// <summary>
        /// If an Insert throws, the transaction this call began stays open and m_inTransaction
        /// stays set, whereas SimpleSQL's InsertAll rolls the transaction back before rethrowing.
        /// </summary>
        public int InsertAll(IEnumerable objects)
        {
            bool began = !m_inTransaction;
            BeginTransaction();
            int count = 0;
            foreach (object obj in objects)
            {
                count += Insert(obj);
            }
            if (began)
            {
                Commit();
            }
            return count;
        }

        public int UpdateTable(object obj)
        {
            TableMapping map = TableMapping.Get(obj.GetType());
            List<string> sets = new List<string>();
            List<object> values = new List<object>();
            foreach (TableMapping.Column column in map.Columns)
            {
                if (column != map.Key)
                {
                    sets.Add("\"" + column.Name + "\" = ?");
                    values.Add(column.Get(obj));
                }
            }
            values.Add(map.RequireKey().Get(obj));
            return Execute(string.Format("UPDATE \"{0}\" SET {1} WHERE \"{2}\" = ?", map.Name, string.Join(", ", sets.ToArray()), map.Key.Name), values.ToArray());
        }

        public int Delete(object obj)
        {
            TableMapping map = TableMapping.Get(obj.GetType());
            return Execute(string.Format("DELETE FROM \"{0}\" WHERE \"{1}\" = ?", map.Name, map.RequireKey().Name), map.Key.Get(obj));
        }
        #endregion

        // Binds the positional '?' marks (outside quotes) as named parameters.
        private SqliteCommand CreateCommand(string query, object[] args)
        {
            Initialize(false);
            SqliteCommand command = m_connection.CreateCommand();
            StringBuilder text = new StringBuilder();
            int count = 0;
            char quote = '\0';
            foreach (char c in query)
            {
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '?')
                {
                    text.Append("@p" + count++);
                    continue;
                }
                text.Append(c);
            }
            command.CommandText = text.ToString();
            for (int i = 0; i < count; i++)
            {
                command.Parameters.AddWithValue("@p" + i, ToDb(args != null && i < args.Length ? args[i] : null));
            }
            return command;
        }

        private static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value);
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            if (value is float)
            {
                return (double)(float)value;
            }
            return value;
        }
    }

    // Maps a type to its table: the public fields and the properties with a setter (of plain types), by name.
    internal class TableMapping
    {
        internal class Column
        {
            public string Name;
            public Type Type;
            public FieldInfo Field;
            public PropertyInfo Property;
            public bool IsPrimaryKey, IsAutoIncrement, IsIndexed;

            public string SqlType
            {
                get
                {
                    Type type = Nullable.GetUnderlyingType(Type) ?? Type;
                    if (type == typeof(string))
                    {
                        return "varchar";
                    }
                    return type == typeof(float) || type == typeof(double) ? "float" : "integer";
                }
            }

            public object Get(object obj)
            {
                return Field != null ? Field.GetValue(obj) : Property.GetValue(obj, null);
            }

            public void Set(object obj, object value)
            {
                Type type = Nullable.GetUnderlyingType(Type) ?? Type;
                object converted;
                if (type.IsEnum)
                {
                    converted = value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Convert.ToInt64(value));
                }
                else if (type == typeof(bool) && value is string)
                {
                    converted = (string)value == "1" || string.Compare((string)value, "true", StringComparison.OrdinalIgnoreCase) == 0;
                }
                else if (type == typeof(bool))
                {
                    converted = Convert.ToInt64(value) != 0;
                }
                else
                {
                    converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                if (Field != null)
                {
                    Field.SetValue(obj, converted);
                }
                else
                {
                    Property.SetValue(obj, converted, null);
                }
            }
        }

        private static readonly Dictionary<Type, TableMapping> s_mappings = new Dictionary<Type, TableMapping>();

        public string Name;
        public List<Column> Columns = new List<Column>();
        public Column Key;
        private readonly Dictionary<string, Column> m_byName = new Dictionary<string, Column>(StringComparer.OrdinalIgnoreCase);

        public static TableMapping Get(Type type)
        {
            TableMapping map;
            if (!s_mappings.TryGetValue(type, out map))
            {
                map = new TableMapping(type);
                s_mappings[type] = map;
            }
            return map;
        }

        private TableMapping(Type type)
        {
            Name = type.Name;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo declared = property.DeclaringType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (declared != null && declared.GetIndexParameters().Length == 0 && declared.GetSetMethod(true) != null && declared.GetGetMethod() != null)
                {
                    Add(new Column { Name = property.Name, Type = property.PropertyType, Property = declared }, declared);
                }
            }
            // Public fields that are not readonly become columns too; SimpleSQL's mapping, like
            // sqlite-net's, takes only properties, so a class with only fields gets columns here
            // but none there.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsInitOnly)
                {
                    Add(new Column { Name = field.Name, Type = field.FieldType, Field = field }, field);
                }
            }
        }

        private void Add(Column column, MemberInfo member)
        {
            Type type = Nullable.GetUnderlyingType(column.Type) ?? column.Type;
            // Members of any other type, such as DateTime, Guid or byte[], are left out of the
            // table here, whereas SimpleSQL stores them as columns.
            if (!(type.IsPrimitive || type.IsEnum || type == typeof(string)) || member.IsDefined(typeof(IgnoreAttribute), true) || m_byName.ContainsKey(column.Name))
            {
                return;
            }
            column.IsPrimaryKey = member.IsDefined(typeof(PrimaryKeyAttribute), true);
            column.IsAutoIncrement = member.IsDefined(typeof(AutoIncrementAttribute), true);
            column.IsIndexed = member.IsDefined(typeof(IndexedAttribute), true);
            if (column.IsPrimaryKey)
            {
                Key = column;
            }
            Columns.Add(column);
            m_byName[column.Name] = column;
        }

        public Column Find(string name)
        {
            Column column;
            return m_byName.TryGetValue(name, out column) ? column : null;
        }

        public Column RequireKey()
        {
            if (Key == null)
            {
                throw new NotSupportedException("Cannot update or delete in " + Name + ": it has no PrimaryKey");
            }
            return Key;
        }
    }
}
