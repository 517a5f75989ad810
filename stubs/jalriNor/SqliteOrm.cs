// Stand-in for the maker's SQLite ORM: row classes (IDataItem, [Column]) are stored in a real SQLite
// file through Microsoft.Data.Sqlite. The database is built in persistentDataPath from one CSV file
// per row class in StreamingAssets (header = field names) when it is missing or when the
// generator's version changed; SelectAll reads a table back into rows by field name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using jalriNor.Datas.Sqlites.Orm.Attributes;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace jalriNor.Datas.Sqlites.Orm.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool Upgrade { get; set; }
        public bool Ignore { get; set; }
    }
}

namespace jalriNor.Datas.Sqlites.Orm
{
    public interface IDataItem<TKey>
    {
        TKey DataId { get; set; }
    }

    /// <summary>One table: the row class, filled from StreamingAssets/&lt;class name&gt;.csv.</summary>
    public class GenerateInfo
    {
        public readonly Type RowType;
        public GenerateInfo(Type rowType) { RowType = rowType; }
    }

    public abstract class Generator
    {
        public abstract List<GenerateInfo> GetGenerateInfos();
        public virtual int GetVersion() => 1;
    }

    public abstract class SqliteOrmModel
    {
        string connection;

        protected abstract string GetDbName();
        protected abstract Generator NewGenerator();

        static FieldInfo[] Columns(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => f.GetCustomAttribute<ColumnAttribute>()?.Ignore != true).ToArray();

        string Connection
        {
            get
            {
                if (connection != null) return connection;
                string path = Path.Combine(Application.persistentDataPath, GetDbName());
                connection = new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString();
                Generator generator = NewGenerator();
                if (!File.Exists(path) || StoredVersion() != generator.GetVersion())
                {
                    SqliteConnection.ClearAllPools();
                    File.Delete(path);
                    Build(generator);
                }
                return connection;
            }
        }

        int StoredVersion()
        {
            using (var db = new SqliteConnection(connection))
            {
                db.Open();
                var cmd = db.CreateCommand();
                cmd.CommandText = "PRAGMA user_version";
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        void Build(Generator generator)
        {
            using (var db = new SqliteConnection(connection))
            {
                db.Open();
                using (SqliteTransaction tx = db.BeginTransaction())
                {
                    foreach (GenerateInfo info in generator.GetGenerateInfos())
                    {
                        FieldInfo[] cols = Columns(info.RowType);
                        Exec(db, "CREATE TABLE " + info.RowType.Name + " (" + string.Join(", ", cols.Select(c => c.Name + " " + SqlType(c))) + ")");
                        string file = Path.Combine(Application.streamingAssetsPath, info.RowType.Name + ".csv");
                        List<string[]> rows = Csv(File.ReadAllText(file));
                        string[] header = rows[0];
                        var cmd = db.CreateCommand();
                        cmd.CommandText = "INSERT INTO " + info.RowType.Name + " (" + string.Join(", ", header) + ") VALUES (" + string.Join(", ", header.Select((h, i) => "$p" + i)) + ")";
                        foreach (string[] row in rows.Skip(1))
                        {
                            cmd.Parameters.Clear();
                            for (int i = 0; i < header.Length; i++) cmd.Parameters.AddWithValue("$p" + i, i < row.Length ? row[i] : "");
                            cmd.ExecuteNonQuery();
                        }
                    }
                    Exec(db, "PRAGMA user_version = " + generator.GetVersion());
                    tx.Commit();
                }
            }
        }

        static void Exec(SqliteConnection db, string sql)
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        static string SqlType(FieldInfo f)
        {
            string type = f.FieldType == typeof(int) ? "INTEGER" : f.FieldType == typeof(string) ? "TEXT" : "REAL";
            return f.GetCustomAttribute<ColumnAttribute>()?.IsPrimaryKey == true ? type + " PRIMARY KEY" : type;
        }

        static List<string[]> Csv(string text)
        {
            var rows = new List<string[]>();
            foreach (string line in text.Replace("\r", "").Split('\n'))
            {
                if (line.Length == 0) continue;
                var cells = new List<string>();
                var cell = new System.Text.StringBuilder();
                bool quoted = false;
                for (int i = 0; i < line.Length; i++)
                {
                    char ch = line[i];
                    if (ch == '"') { if (quoted && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; } else quoted = !quoted; }
                    else if (ch == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
                    else cell.Append(ch);
                }
                cells.Add(cell.ToString());
                rows.Add(cells.ToArray());
            }
            return rows;
        }

        public List<T> SelectAll<T>() where T : new()
        {
            var result = new List<T>();
            FieldInfo[] cols = Columns(typeof(T));
            using (var db = new SqliteConnection(Connection))
            {
                db.Open();
                var cmd = db.CreateCommand();
                cmd.CommandText = "SELECT " + string.Join(", ", cols.Select(c => c.Name)) + " FROM " + typeof(T).Name;
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var row = new T();
                        for (int i = 0; i < cols.Length; i++)
                            if (!r.IsDBNull(i)) cols[i].SetValue(row, Convert.ChangeType(r.GetValue(i), cols[i].FieldType, CultureInfo.InvariantCulture));
                        result.Add(row);
                    }
            }
            return result;
        }
    }
}
