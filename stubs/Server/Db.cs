// Stands in for the backend's storage: one SQLite file holds every user, organisation, article, scene,
// sync log, file, message and uploaded log of the stand-in server.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace TeltaliaServer
{
    /// <summary>
    /// The server's SQLite store. One connection, used under a lock, so a request that checks and then
    /// writes (e.g. the sync log upload) sees no other request in between.
    /// </summary>
    public sealed class Db
    {
        private const string Schema = @"
CREATE TABLE IF NOT EXISTS User (id INTEGER PRIMARY KEY AUTOINCREMENT, email TEXT NOT NULL UNIQUE COLLATE NOCASE,
    password TEXT NOT NULL, application_type TEXT NOT NULL, confirmed INTEGER NOT NULL, expiration_date INTEGER NULL,
    newsletter INTEGER NOT NULL DEFAULT 0, created INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS Device (user_id INTEGER NOT NULL, device_id TEXT NOT NULL, operating_system TEXT,
    PRIMARY KEY (user_id, device_id));
CREATE TABLE IF NOT EXISTS Organisation (uid INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS Member (organisation_uid INTEGER NOT NULL, email TEXT NOT NULL COLLATE NOCASE,
    member_type TEXT NOT NULL, PRIMARY KEY (organisation_uid, email));
CREATE TABLE IF NOT EXISTS ArticleGroup (id INTEGER PRIMARY KEY, organisation_uid INTEGER NOT NULL, name TEXT NOT NULL,
    parent_id INTEGER NOT NULL DEFAULT 0, inner_order INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS Tag (organisation_uid INTEGER NOT NULL, name TEXT NOT NULL, PRIMARY KEY (organisation_uid, name));
CREATE TABLE IF NOT EXISTS Article (uid INTEGER PRIMARY KEY AUTOINCREMENT, organisation_uid INTEGER NOT NULL,
    name TEXT, description TEXT, keypoints TEXT, price REAL NULL, production_ready INTEGER NOT NULL DEFAULT 0,
    group_id INTEGER NOT NULL DEFAULT 0, inner_order INTEGER NOT NULL DEFAULT 0, author_id INTEGER NOT NULL,
    created INTEGER NOT NULL, updated INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS ArticleScene (article_uid INTEGER NOT NULL, scene_uid INTEGER NOT NULL,
    minutes INTEGER NOT NULL, inner_order INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS Scene (uid INTEGER PRIMARY KEY AUTOINCREMENT, organisation_uid INTEGER NOT NULL,
    user_id INTEGER NOT NULL, scene_json TEXT NOT NULL, folder TEXT NOT NULL, type TEXT NOT NULL, archive BLOB NOT NULL,
    created INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS SyncLog (seq INTEGER PRIMARY KEY AUTOINCREMENT, user_id INTEGER NOT NULL, sync_id TEXT NOT NULL COLLATE NOCASE,
    type INTEGER NOT NULL, table_name TEXT, entity_key TEXT, creation_date INTEGER NOT NULL, entity_type TEXT, data TEXT);
CREATE INDEX IF NOT EXISTS SyncLogUser ON SyncLog (user_id, sync_id);
CREATE TABLE IF NOT EXISTS FileContent (user_id INTEGER NOT NULL, id TEXT NOT NULL COLLATE NOCASE, content BLOB NOT NULL,
    PRIMARY KEY (user_id, id));
CREATE TABLE IF NOT EXISTS SharedFile (id TEXT PRIMARY KEY COLLATE NOCASE, user_id INTEGER NOT NULL, content BLOB NULL);
CREATE TABLE IF NOT EXISTS Message (id INTEGER PRIMARY KEY AUTOINCREMENT, recipient_id INTEGER NOT NULL, file_id TEXT NOT NULL,
    title TEXT, file_type TEXT, sender_email TEXT, sender_id INTEGER, message TEXT, sent_date INTEGER, expiration_date INTEGER);
CREATE TABLE IF NOT EXISTS Invitation (user_id INTEGER NOT NULL, email TEXT NOT NULL, sent INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS SponsorImage (organisation_uid INTEGER NOT NULL, location TEXT NOT NULL, name TEXT NOT NULL,
    updated INTEGER NOT NULL, PRIMARY KEY (organisation_uid, location));
CREATE TABLE IF NOT EXISTS Permission (email TEXT PRIMARY KEY COLLATE NOCASE, permission TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS Configuration (key TEXT PRIMARY KEY, value TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS Version (operating_system TEXT NOT NULL, application_type TEXT NOT NULL, version TEXT NOT NULL,
    build_number INTEGER NOT NULL, PRIMARY KEY (operating_system, application_type));
CREATE TABLE IF NOT EXISTS UploadedLog (id INTEGER PRIMARY KEY AUTOINCREMENT, kind TEXT NOT NULL, user_id INTEGER NULL,
    received INTEGER NOT NULL, event TEXT NOT NULL);
INSERT OR IGNORE INTO Organisation (uid, name) VALUES (1, 'Drill store');
INSERT OR IGNORE INTO Configuration (key, value) VALUES
    ('CoachVersionPrice', '49'),
    ('CoachLimitedConfiguration:MaxNumberOfCreatedDrills', '3'),
    ('CoachLimitedConfiguration:MaxNumberOfCreatedVideos', '1'),
    ('CoachLimitedConfiguration:MaxNumberOfCreatedPackages', '1'),
    ('CoachLimitedConfiguration:MaxNumberOfCreatedTeams', '2'),
    ('CoachLimitedConfiguration:MaxNumberOfShares', '15');";

        private readonly SqliteConnection _connection;
        private readonly object _gate = new object();
        private SqliteTransaction _transaction;

        public Db(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            _connection.Open();
            Execute(Schema);
        }

        /// <summary>
        /// Runs the action under the store's lock and in one transaction; an exception rolls it back.
        /// </summary>
        public T Atomic<T>(Func<T> action)
        {
            lock (_gate)
            {
                using (_transaction = _connection.BeginTransaction())
                {
                    try
                    {
                        var result = action();
                        _transaction.Commit();
                        return result;
                    }
                    finally
                    {
                        _transaction = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a statement; the arguments bind to $0, $1, ... in order. Returns the changed row count.
        /// </summary>
        public int Execute(string sql, params object[] args)
        {
            lock (_gate)
            {
                using (var command = Command(sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs an INSERT and returns the new row id.
        /// </summary>
        public long Insert(string sql, params object[] args)
        {
            lock (_gate)
            {
                Execute(sql, args);
                return (long)Scalar("SELECT last_insert_rowid()");
            }
        }

        public object Scalar(string sql, params object[] args)
        {
            lock (_gate)
            {
                using (var command = Command(sql, args))
                {
                    var value = command.ExecuteScalar();
                    return value is DBNull ? null : value;
                }
            }
        }

        /// <summary>
        /// Returns every row as an array of column values (DBNull as null).
        /// </summary>
        public List<object[]> Query(string sql, params object[] args)
        {
            lock (_gate)
            {
                var rows = new List<object[]>();
                using (var command = Command(sql, args))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            }
        }

        private SqliteCommand Command(string sql, object[] args)
        {
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = _transaction;
            for (int i = 0; i < args.Length; i++)
            {
                command.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
