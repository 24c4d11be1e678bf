/*
 * Rebuilds ScenesInPackage as SceneInPackage, which links scenes and packages by uuid instead of
 * integer id. It reads the _Scenes and _Packages staging tables to translate the ids, so both must
 * already hold uuids.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("53c0d4bb-b74a-4a8f-b575-babfc654ed7a")]
    [DataMigration.ScriptOrder(46)]
    public class PrepareSceneInPackageForSynchronization: DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The inner joins drop links whose scene or package has no staging row. The dedupe
            // keeps the lowest id for each scene/package pair: rows 3 and 7 that link the same
            // scene to the same package leave only row 3. After that every pair is unique, so the
            // UNIQUE(scene_id, package_id, inner_order) constraint holds on insert. The innerOrder
            // column is renamed to inner_order.
            cmd.CommandText = @"
                CREATE TABLE _ScenesInPackage ( id INTEGER, scene_id INTEGER, package_id INTEGER, 
					scene_uuid TEXT, package_uuid TEXT, minutes INTEGER, innerOrder INTEGER);

                INSERT INTO _ScenesInPackage 
                SELECT 
                    sip.id as id,
                    s.id as scene_id,
                    p.id as package_id,
                    s.uuid as scene_uuid,
                    p.uuid as package_uuid,
					sip.minutes,
					sip.innerOrder
                FROM ScenesInPackage sip
                INNER JOIN _Scenes s ON s.id = sip.scene_id
                INNER JOIN _Packages p ON p.id = sip.package_id;

                DELETE FROM _ScenesInPackage
                WHERE id NOT IN (
                    SELECT MIN (id)
                    FROM _ScenesInPackage
                    GROUP BY scene_uuid, package_uuid
                );

                DROP TABLE ScenesInPackage;

                CREATE TABLE SceneInPackage (scene_id TEXT NOT NULL COLLATE NOCASE, package_id TEXT NOT NULL COLLATE NOCASE, minutes INTEGER, inner_order INTEGER, 
                    FOREIGN KEY (scene_id) REFERENCES Scene(id),
                    FOREIGN KEY (package_id) REFERENCES Package(id),
                    UNIQUE(scene_id, package_id, inner_order));

                INSERT INTO SceneInPackage SELECT  scene_uuid as scene_id, package_uuid as package_id, minutes, innerOrder as inner_order FROM _ScenesInPackage;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
