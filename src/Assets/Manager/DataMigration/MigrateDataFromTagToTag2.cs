/*
 * Copies tags from the old Tag table into Tag2 and logs each insert. Names are upper-cased and
 * deduplicated, and any name already in Tag2 is skipped, so a second run inserts no name that is
 * already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTALIA;
using TELTALIA.Models.Mappers;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Logging;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Synchronization;

namespace Assets.Manager.DataMigration
{
    [ScriptOrder(82)]
    [ScriptId("a14520ee-7ec8-49b9-b870-e22315505ec1")]
    [RunMigrationScriptOnSynchronization]
    public class MigrateDataFromTagToTag2 : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // Built eagerly, so the filter below compares against Tag2 as it stood before this
            // run's inserts.
            var existingTagNamesInTag2Table = new HashSet<string>(cmd.Query<Tag2>("SELECT * FROM Tag2").Select(x => x.name));

            // Both "Warm up" and "WARM UP" become "WARM UP", and GroupBy keeps only the first of
            // them. Null names are dropped, and visible is always set to 1.
            var tags = cmd.Query<Tag>("SELECT * FROM Tag")
                .Where(t => t.name != null)
                .Select(t => new Tag2
                {
                    name = t.name.ToUpper(),
                    can_be_removed = t.can_be_removed,
                    can_be_renamed = t.can_be_renamed,
                    visible = 1
                })
                .GroupBy(t => t.name)
                .Select(g => g.First())
                .Where(x => !existingTagNamesInTag2Table.Contains(x.name));

            cmd.InsertMany(tags);

            foreach (var tag2 in tags)
            {
                if (TagMapper.IsLegacyKey(tag2.name) || tag2.name == "STICK-HANDLING" || tag2.name == "WARM UP")
                {
                    // new DateTime() is DateTime.MinValue, the earliest possible timestamp.
                    cmd.LogInsert(tag2, new JsonSerializer(), new DateTime());// We just migrate outdated data. Outdated data is always loosing.
                    continue;
                }
                cmd.LogInsert(tag2, new JsonSerializer());
            }
        }
    }
}
