/*
 * Rebuilds Packages as Package, keyed by a Guid string. Old text uids are normalized to integers
 * in the staging table _Packages. A uuid is then computed for each row in C#, and team and group
 * references are resolved into uuids before the table is recreated. _Packages is not dropped,
 * because later migrations look up package uuids in it.
 */
using System;
using System.Collections.Generic;
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;
using TELTALIA.Models.Mappers;



namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("dac242fe-91a6-4f9a-af84-6e49178c2468")]
    [DataMigration.ScriptOrder(45)]
    public class PrepareTablePackageForSynchronization: DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // An empty or NULL uid becomes 0. Text with no leading digits also casts to 0 in
            // SQLite. A uid of '12' becomes 12.
            cmd.CommandText = @"
                CREATE TABLE _Packages ( id INTEGER, uuid TEXT, uid INTEGER, groupId INTEGER, name TEXT, owner TEXT, description TEXT, keypoints TEXT, 
                    packageType TEXT, syncState TEXT, lastUpdated INTEGER, team_id TEXT, group_uuid TEXT);

                INSERT INTO _Packages 
                SELECT
                    id, null, 
                    CASE 
                        WHEN uid = '' THEN 0  
                        WHEN uid IS NULL THEN 0
                        ELSE CAST(uid AS INTEGER)
                    END as uid, 
                    groupId, name, owner, description, keypoints, 
                    packageType, syncState, lastUpdated, null, null
                FROM Packages;
            ";

            cmd.ExecuteNonQuery();

            // GetInt64 is safe here because the CASE above never leaves uid NULL.
            var ids = new List<KeyValuePair<int, long>>();
            cmd.CommandText = "SELECT id, uid FROM _Packages";
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    ids.Add(new KeyValuePair<int, long>(reader.GetInt32(0), reader.GetInt64(1)));
                }
            }


            cmd.CommandText = "UPDATE _Packages SET uuid = @uuid WHERE id=@id";

            foreach(var element in ids)
            {
                //in old package dbos uid was created for every package but the id was the uuid of package
                Guid guid;

                // A uid of 0 or below, as every empty or NULL uid became, gets a random Guid.
                // Positive uids go through PackageMapper.UidToId, so the same uid always yields
                // the same id.
                if (element.Value <= 0)
                    guid = Guid.NewGuid();
                else
                    guid = PackageMapper.UidToId(element.Value);

                cmd.Parameters.Add(new SqliteParameter("@id", element.Key));
                cmd.Parameters.Add(new SqliteParameter("@uuid", guid.ToString()));
                cmd.ExecuteNonQuery();
                // Clearing the parameters keeps @id and @uuid from piling up across passes.
                cmd.Parameters.Clear();
            }

            // team_id takes the uuid of the first team reached through lineup links, or NULL when
            // the package has none. The group_uuid lookup reads other rows' uuids, so it must run
            // after every uuid has been assigned. uid, syncState and lastUpdated are not carried
            // into Package.
            cmd.CommandText = @"
                UPDATE _Packages SET team_id = 
                (SELECT t.uuid
                FROM _Lineup_In_Package lip
                    INNER JOIN _Lineup l on l.id = lip.lineup_id
                    INNER JOIN _Team t on t.lineup_id = l.id
                WHERE lip.package_id = _Packages.id
                LIMIT 1);

                UPDATE _Packages SET group_uuid =  (SELECT p.uuid FROM _Packages p WHERE p.id = _Packages.groupId);

                DROP TABLE Packages;

                CREATE TABLE Package ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, group_id TEXT, name TEXT, owner TEXT, 
                    description TEXT, keypoints TEXT, package_type TEXT, team_id TEXT, 
                    FOREIGN KEY (team_id) REFERENCES Team(id), FOREIGN KEY (group_id) REFERENCES Package(id));

                INSERT INTO Package SELECT uuid as id, group_uuid as group_id, name, owner, 
                    description, keypoints, packageType as package_type, team_id FROM _Packages;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
