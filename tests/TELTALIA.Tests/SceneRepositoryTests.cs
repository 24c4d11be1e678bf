/*
 * Runs SceneRepository against a migrated test database. One test adds two scenes, then filters
 * them by flag, tag, search text and type and hides one. The other stores a preview and a picture,
 * checks where they land, and checks which of them is written to the change log for upload.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SqliteExtensions.Logging;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Models;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The file library: scenes added, filtered and hidden as FileBrowserViewModel does it, and their files.
    /// </summary>
    public class SceneRepositoryTests
    {
        [Fact]
        public void ScenesAreAddedFilteredAndHidden()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var scenes = new SceneRepository(database.CreateSynchronizationService(), application, new SpielfeldModelSerializer());
                // OwnerId 7 matches the user id passed to GetFiltered.
                var ownDrill = new Scene { Name = "Skating circles", Flags = SceneFlags.MyFiles, OwnerId = 7, Tags = { "SKATING" } };
                var purchased = new Scene { Uid = 42, Name = "Bench talk", Type = SceneType.Picture, Flags = SceneFlags.Purchased, Tags = { "SKATING" } };
                scenes.Add(ownDrill);
                scenes.Add(purchased);

                var filter = new SceneFilter();
                filter.Flags.Add(SceneFlags.MyFiles);
                // The tag is given in lower case while the scene stores SKATING, so tag matching
                // ignores case; of the two scenes, only ownDrill carries the MyFiles flag.
                filter.TagGroups.Add(new HashSet<string> { "skating" });
                Assert.Equal(new[] { ownDrill.Id }, scenes.GetFiltered(filter, 7).Select(x => x.Id));

                // BENCH matches Bench talk, so the search text also ignores case.
                filter = new SceneFilter { SearchPattern = "BENCH" };
                filter.Types.Add(SceneType.Picture);
                Assert.Equal(purchased.Id, scenes.GetFiltered(filter, 7).Single().Id);

                // A scene the server knows is hidden rather than removed.
                purchased.IsHidden = true;
                // After the update the hidden scene drops out of the results, until IncludeHidden
                // is set.
                scenes.Update(purchased);
                Assert.Empty(scenes.GetFiltered(filter, 7));
                filter.IncludeHidden = true;
                Assert.True(scenes.GetFiltered(filter, 7).Single().IsHidden);
                // Lookup by Uid 42 still finds the hidden scene, with its tags as stored.
                Assert.Equal(new[] { "SKATING" }, scenes.GetByUid(42).Tags);
            }
        }

        [Fact]
        public void OwnFilesAreLoggedForUploadButImportedFilesAreNot()
        {
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            using (var application = new TestApplication())
            {
                var scenes = new SceneRepository(database.CreateSynchronizationService(), application, new SpielfeldModelSerializer());
                var scene = new Scene { Name = "Board", Type = SceneType.Picture };
                scenes.Add(scene);
                // The source picture is written in the temporary folder so the copy can be told
                // apart by its folder.
                var picture = Path.Combine(application.TemporaryFolderPath, "board.png");
                File.WriteAllBytes(picture, new byte[] { 1, 2 });

                scenes.AddPreview(scene, new byte[] { 9 });
                scenes.AddPicture(scene, picture, true);

                Assert.Equal(new byte[] { 9 }, scenes.GetPreview(scene));
                // The picture is copied into the files folder under AppDataFolder.
                Assert.Equal(Path.Combine(application.AppDataFolder, "files"), Path.GetDirectoryName(scenes.GetPicture(scene)));
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(scenes.GetPicture(scene)));
                // QueryLog returns the change log rows recorded for the FileContent table.
                var fileLogs = connection.QueryLog("SELECT * FROM Log WHERE TableName = 'FileContent'", new JsonSerializer());
                // Only one FileContent entry exists after both a preview and a picture were
                // stored, and its key is the preview's file name without extension.
                Assert.Equal(Path.GetFileNameWithoutExtension(scenes.GetPreviewPath(scene)), fileLogs.Single().EntityKey);
            }
        }
    }
}
