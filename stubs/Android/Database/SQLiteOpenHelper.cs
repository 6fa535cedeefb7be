// Stand-in of the Android host: Android.Database.Sqlite.SQLiteOpenHelper (open, create, upgrade, reopen after close).
using System.IO;
using Android.Content;

namespace Android.Database.Sqlite
{
    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        const string DatabasesDir = "/data/data/com.fentevo.branono/databases";
        readonly string name;
        readonly int version;
        SQLiteDatabase database;

        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            this.name = name;
            this.version = version;
        }

        public abstract void OnCreate(SQLiteDatabase db);
        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);
        public virtual void OnConfigure(SQLiteDatabase db) { }
        public virtual void OnOpen(SQLiteDatabase db) { }

        public SQLiteDatabase ReadableDatabase => WritableDatabase;

        public SQLiteDatabase WritableDatabase
        {
            get
            {
                lock (this)
                    return database != null && database.IsOpen ? database : database = Open();
            }
        }

        public void Close()
        {
            lock (this)
            {
                database?.Close();
                database = null;
            }
        }

        SQLiteDatabase Open()
        {
            // A null name fails here, whereas Android opens an in-memory database for it.
            string path = name.StartsWith("/") ? name : Path.Combine(DatabasesDir, name);
            if (!name.StartsWith("/")) Directory.CreateDirectory(DatabasesDir);
            var db = new SQLiteDatabase(path);
            try
            {
                OnConfigure(db);
                int current = db.Version;
                if (current != version)
                {
                    // No OnDowngrade can be overridden in this stub, so a lower target version
                    // always throws; Android calls the overridable onDowngrade, whose default
                    // throws this.
                    if (current > version) throw new SQLiteException($"Can't downgrade database from version {current} to {version}");
                    db.BeginTransaction();
                    try
                    {
                        if (current == 0) OnCreate(db);
                        else OnUpgrade(db, current, version);
                        db.Version = version;
                        db.SetTransactionSuccessful();
                    }
                    finally { db.EndTransaction(); }
                }
                OnOpen(db);
                return db;
            }
            catch
            {
                db.Close();
                throw;
            }
        }
    }
}
