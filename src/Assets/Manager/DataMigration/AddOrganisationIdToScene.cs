/*
 * Adds an organisation_uid column to Scene, then fills it for each scene that is reachable through
 * a package whose id matches an Article's id. The scenes and their organisations come from one
 * query that joins through SceneInPackage and Package. Each matched scene is then loaded in full,
 * changed, saved and logged as an update.
 */
using System.Linq;
using TELTALIA;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions.SimpleOrm;

namespace Assets.Manager.DataMigration
{
    [ScriptOrder(78)]
    [ScriptId("35edfa51-ef1c-49d6-b758-a9f597bf2d8c")]
    public class AddOrganisationIdToScene : IDataMigrationScript
    {
        /// <summary>
        /// Holds one row of the query below; its property names match that query's column aliases.
        /// </summary>
        public class SceneInOrganisation
        {
            public string id { get; set; }
            public int organisation_uid { get; set; }
        }

        public void Migrate(SqliteCommand cmd)
        {
            cmd.CommandText = @"
                ALTER TABLE Scene ADD organisation_uid INTEGER;
            ";
            cmd.ExecuteNonQuery();

            // GROUP BY s.id gives one row per scene. If a scene sits in packages of several
            // organisations, SQLite takes organisation_uid from one of that group's rows. Scenes
            // with no such article keep NULL.
            var scenesInOrganisations = cmd.Query<SceneInOrganisation>(@"SELECT
	                s.id as id,
	                a.organisation_uid as organisation_uid
                FROM Scene s
                INNER JOIN SceneInPackage sip on sip.scene_id = s.id
                INNER JOIN Package p on p.id = sip.package_id
                INNER JOIN Article a on a.id = p.id
                GROUP BY s.id");

            foreach (var sceneInOrganisation in scenesInOrganisations)
            {
                var scene = cmd.Query<Scene>(
                    "SELECT * FROM Scene WHERE id=@id",
                    new { id = sceneInOrganisation.id }).First();

                scene.organisation_uid = sceneInOrganisation.organisation_uid;

                cmd.Update(scene);

                cmd.LogUpdate(scene, new JsonSerializer());
            }
        }

    }
}
