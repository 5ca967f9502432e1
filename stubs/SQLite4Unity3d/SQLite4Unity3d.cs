// Stand-in for SQLite4Unity3d (the Unity wrapper of sqlite-net): SQLiteConnection, SQLiteOpenFlags
// and PrimaryKeyAttribute, handed on to the sqlite-net-pcl package (namespace SQLite), as
// CPaymentRestore.cs uses them. sqlite-net knows only its own attribute type, so the primary key
// marked with this one is kept here: CreateTable adds a unique index on it and Delete<T>(key)
// deletes by it.
using System;
using System.Reflection;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags)
            : base(databasePath, (SQLite.SQLiteOpenFlags)(int)openFlags)
        {
        }

        private static PropertyInfo KeyProperty(Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.IsDefined(typeof(PrimaryKeyAttribute), true))
                {
                    return property;
                }
            }
            return null;
        }

        public new SQLite.CreateTableResult CreateTable<T>(SQLite.CreateFlags createFlags = SQLite.CreateFlags.None)
        {
            SQLite.CreateTableResult result = base.CreateTable<T>(createFlags);
            PropertyInfo key = KeyProperty(typeof(T));
            if (key != null)
            {
                SQLite.TableMapping map = GetMapping<T>();
                CreateIndex(map.TableName, map.FindColumnWithPropertyName(key.Name).Name, true);
            }
            return result;
        }

        public new int Delete<T>(object primaryKey)
        {
            SQLite.TableMapping map = GetMapping<T>();
            if (map.PK != null)
            {
                return base.Delete<T>(primaryKey);
            }
            PropertyInfo key = KeyProperty(typeof(T));
            if (key == null)
            {
                throw new NotSupportedException("Cannot delete " + map.TableName + ": it has no PK");
            }
            string column = map.FindColumnWithPropertyName(key.Name).Name;
            return Execute("delete from \"" + map.TableName + "\" where \"" + column + "\" = ?", primaryKey);
        }
    }
}
