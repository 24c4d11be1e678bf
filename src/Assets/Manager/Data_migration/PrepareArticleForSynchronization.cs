/*
 * Rebuilds the Articles table as Article, keyed by a Guid string instead of an integer. It first
 * copies rows into a staging table _Articles. It then computes a uuid for each row in C#, resolves
 * each article's package uuid through _Packages, and finally recreates the table from the staging
 * copy. _Packages, with its uuid column already filled, must exist before this runs; the package
 * migration creates it and is not dropped in between.
 */
using System;
using System.Collections.Generic;
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;
using TELTALIA.Models.Mappers;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("385a80ba-fd47-48a3-a9b4-f681e0934e25")]
    [DataMigration.ScriptOrder(47)]
    public class PrepareArticleForSynchronization: DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // uuid and package_uuid start as NULL and are filled in the steps below.
            cmd.CommandText = @"
                CREATE TABLE _Articles ( id INTEGER, uuid TEXT, uid INTEGER, name TEXT, description TEXT,
                    thumbnail_url TEXT, preview_url TEXT, levels TEXT, animation_count INTEGER, picture_count INTEGER, 
                    video_count INTEGER, created INTEGER, last_updated INTEGER, bought INTEGER, price TEXT, 
                    package_uid INTEGER, package_uuid TEXT, organisation_uid INTEGER);

                INSERT INTO _Articles SELECT id, NULL, uid, name, description,
                    thumbnail_url, preview_url, levels, animation_count, picture_count, 
                    video_count, created, last_updated, bought, price, 
                    package_uid, NULL, organisation_uid 
                    FROM Articles;
            ";

            cmd.ExecuteNonQuery();

            // The id/uid pairs are collected first, so the update loop runs after the reader has
            // been disposed. GetInt64 on a NULL uid would throw.
            var ids = new List<KeyValuePair<int, long>>();
            cmd.CommandText = "SELECT id, uid FROM _Articles";
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    ids.Add(new KeyValuePair<int, long>(reader.GetInt32(0), reader.GetInt64(1)));
                }
            }


            cmd.CommandText = "UPDATE _Articles SET uuid = @uuid WHERE id=@id";

            foreach (var element in ids)
            {
                //in old article dbos uid was created for every package but the id was the uuid of package
                Guid guid;

                // Only a negative uid gets a fresh random Guid. Zero and positive uids go through
                // ArticleMapper.UidToId, so the same uid always yields the same id.
                if (element.Value < 0)
                    guid = Guid.NewGuid();
                else
                    guid = ArticleMapper.UidToId(element.Value);

                cmd.Parameters.Add(new SqliteParameter("@id", element.Key));
                cmd.Parameters.Add(new SqliteParameter("@uuid", guid.ToString()));
                cmd.ExecuteNonQuery();
                // Parameters are cleared after each row so the next pass does not add a second @id
                // and @uuid.
                cmd.Parameters.Clear();
            }

            // package_uuid is found by matching package_uid against _Packages.uid, and stays NULL
            // when nothing matches. price is converted to REAL, and the new id compares without
            // regard to case.
            cmd.CommandText = @"
				UPDATE _Articles SET package_uuid = (SELECT uuid FROM _Packages WHERE uid = package_uid);

                DROP TABLE Articles;

                CREATE TABLE Article ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT, description TEXT,
                    thumbnail_url TEXT, preview_url TEXT, levels TEXT, animation_count INTEGER, picture_count INTEGER, 
                    video_count INTEGER, created INTEGER, last_updated INTEGER, bought INTEGER, price REAL, 
                    package_id TEXT, organisation_uid INTEGER, FOREIGN KEY (package_id) REFERENCES Package(id));

                INSERT INTO Article 
                SELECT  uuid as id, name, description,
                    thumbnail_url, preview_url, levels, animation_count, picture_count, 
                    video_count, created, last_updated, bought, CAST(price AS REAL), 
                    package_uuid as package_id, organisation_uid 
                FROM _Articles;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
