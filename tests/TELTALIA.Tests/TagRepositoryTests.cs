/*
 * Builds tag and scene repositories over one migrated database, merges PASS into PASSING, and
 * checks the grouped tag list both after the merge and after the unmerge. The scene filter is
 * checked at both stages: the scene is tagged only PASS, so it is found through PASSING's group
 * only while PASS is still one of the group's names.
 */
using System.Collections.Generic;
using System.Linq;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Models;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Tags merged and unmerged as EditTagsViewModel does it, and the scene filter that follows synonyms.
    /// </summary>
    public class TagRepositoryTests
    {
        [Fact]
        public void MergedTagFindsScenesOfItsSynonymsUntilItIsUnmerged()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var tags = new TagRepository(syncService);
                var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                tags.Add(new Tag2("PASSING") { Visible = true, CanBeRemoved = true, CanBeRenamed = true });
                tags.Add(new Tag2("PASS") { Visible = true, CanBeRemoved = true, CanBeRenamed = true });
                // The scene carries only the tag that is later made a synonym.
                scenes.Add(new Scene { Name = "Give and go", Tags = { "PASS" } });

                var pass = tags.GetAll().Single(x => x.Name == "PASS");
                pass.SynonymOf = "PASSING";
                // The changed tag goes in the middle argument and the other two are null, so this
                // call only stores the new SynonymOf.
                tags.Save(null, new[] { pass }, null);

                // After the merge there must be exactly one group: PASSING as the main tag, with
                // PASS as its synonym.
                var merged = tags.GetAllTagsWithSynonyms().Single();
                Assert.Equal("PASSING", merged.Tag.Name);
                Assert.Equal(new[] { "PASS" }, merged.Synonyms.Select(x => x.Name));
                var filter = new SceneFilter();
                // The filter group holds both PASSING and PASS, so the scene matches through PASS.
                filter.TagGroups.Add(new HashSet<string>(merged.GetSynonymsWithMainTag()));
                Assert.Equal("Give and go", scenes.GetFiltered(filter, 0).Single().Name);

                pass.SynonymOf = null;
                tags.Save(null, new[] { pass }, null);

                var unmerged = tags.GetAllTagsWithSynonyms().ToList();
                Assert.Equal(new[] { "PASS", "PASSING" }, unmerged.Select(x => x.Tag.Name).OrderBy(x => x));
                // After the unmerge, each tag is its own group and no group has synonyms.
                Assert.All(unmerged, x => Assert.Empty(x.Synonyms));
                // With PASS taken out, the group holds only PASSING, so no scene matches.
                filter.TagGroups[0].Remove("PASS");
                Assert.Empty(scenes.GetFiltered(filter, 0));
            }
        }
    }
}
