/*
 * Builds a package with a team, a lineup and two picture scenes in a migrated test database, then
 * archives it to a zip. It then feeds the zip back in as a received file and opens the stored
 * copy. The path runs from the repositories through HockeyArchive.Compress, then
 * RecievedFileRepository.AddDownoadedPackage, then a new HockeyArchive read from the app-data
 * folder. Scene files, previews, the date and the lineup are compared on the way out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Helpers;
using TELTALIA.Models;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// A package shared as ShareViewModel archives it, then received and opened as the messages
    /// and PackageDetailsViewModel do it.
    /// </summary>
    public class HockeyArchiveTests
    {
        [Fact]
        public void SharedPackageIsReceivedWithItsScenesFilesLineupAndDate()
        {
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            using (var application = new TestApplication())
            {
                // Every repository shares this synchronization service, so all their writes land
                // in the same test database.
                var syncService = database.CreateSynchronizationService();
                var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                var packages = new PackageRepository(syncService);
                var teams = new TeamRepository(syncService);
                var players = new PlayerRepository(syncService);
                var lines = new LineRepository(syncService);

                var team = new Team { Name = "U12" };
                teams.Add(team);
                var player = new Player { FirstName = "Ada", LastName = "Lind", Number = 9 };
                players.Add(player);
                // The twelve lines are all empty except the first, whose centre is set below.
                var lineup = Enumerable.Range(0, 12).Select(x => new Line()).ToList();
                lines.Add(lineup);
                // The centre is set after the lines were added, so the UpdateLinesInTeam call that
                // follows is what stores it with the team.
                lineup[0].Center = player;
                teams.UpdateLinesInTeam(team, lineup);

                var package = new Package { Name = "Monday" };
                packages.Add(package);
                packages.AddTeamToPackage(package, team);
                // The purchased scene has a Uid, and the own scene has none. That difference
                // decides which key each scene gets inside the zip, as checked below.
                var purchased = new Scene { Uid = 42, Name = "Passing", Type = SceneType.Picture };
                var own = new Scene { Name = "Warm up", Type = SceneType.Picture };
                foreach (var scene in new[] { purchased, own })
                {
                    scenes.Add(scene);
                    // The picture's text content is its scene name, so the round trip can be
                    // checked by reading the file back.
                    var picture = Path.Combine(application.TemporaryFolderPath, scene.Name + ".png");
                    File.WriteAllText(picture, scene.Name);
                    scenes.AddPicture(scene, picture);
                    scenes.AddPreview(scene, new byte[] { 1 });
                    // AddSceneToPackage takes the package's current scenes and returns the list
                    // with this scene added. That list is then stored, so the second iteration
                    // sees the first scene.
                    packages.UpdateSceneInPackage(package, PackageHelper.AddSceneToPackage(scene, package, packages.GetAllScenesInPackage(package)));
                }

                package.ScenesInPackage = packages.GetAllScenesInPackage(package).ToList();
                package.Team = packages.GetTeamInPackage(package);
                package.Team.Players = new List<Player>(teams.GetAllPlayersInTeam(team));
                package.Team.Lineup = teams.GetAllLinesInTeam(package.Team).ToList();
                // Package, team, players and lineup are loaded into the object graph above because
                // the archive serializes what it is given.
                var archive = new HockeyArchive { Package = package, Date = new DateTime(2024, 5, 6, 17, 15, 0) };
                foreach (var scene in package.ScenesInPackage)
                {
                    // Each scene's file and preview path must be registered before Compress, which
                    // copies them into the zip.
                    archive.SetSceneFilePath(scene, scenes.GetFilePath(scene));
                    archive.SetScenePreviewPath(scene, scenes.GetPreviewPath(scene));
                }
                var zip = Path.Combine(application.TemporaryFolderPath, "shared.zip");
                archive.Compress(zip);

                using (var zipFile = new ZipFile(zip))
                {
                    var entries = zipFile.Cast<ZipEntry>().Select(x => x.Name).ToList();
                    Assert.Contains("archive.json", entries);
                    // The purchased scene is keyed by its Uid 42, while the own scene below is
                    // keyed by its database Id.
                    Assert.Contains("scenes/42/file.png", entries);
                    Assert.Contains("scenes/" + own.Id + "/preview.jpg", entries);
                }

                var recievedFiles = new RecievedFileRepository(syncService, connection, application);
                var recieved = new RecievedFile { ServerFileId = 5, FileType = RecievedFileType.Package, FileName = "Monday" };
                recievedFiles.AddRange(new[] { recieved });
                // The test expects null from AddDownoadedPackage when the received zip is stored
                // without a problem.
                Assert.Null(recievedFiles.AddDownoadedPackage(recieved, zip));

                // The stored package's relative directory is joined to the app-data folder to
                // reopen the extracted archive.
                var opened = new HockeyArchive(application.AppDataFolder + recievedFiles.GetAllDownloadedPackageBySentTime().Single().RelativeDirectoryPath);
                Assert.True(opened.IsValid);
                Assert.Equal("Monday", opened.Package.Name);
                Assert.Equal(new DateTime(2024, 5, 6, 17, 15, 0), opened.Date);
                Assert.Equal(new[] { "Passing", "Warm up" }, opened.Package.ScenesInPackage.Select(x => x.Name));
                // The scene file's content is the text written earlier, which shows that the file
                // itself made the trip and not only its name.
                Assert.Equal("Warm up", File.ReadAllText(opened.GetSceneFilePath(opened.Package.ScenesInPackage[1])));
                Assert.True(File.Exists(opened.GetScenePreviewPath(opened.Package.ScenesInPackage[0])));
                // No audio comment was registered for any scene, so the path comes back null.
                Assert.Null(opened.GetAudioCommentFilePath(opened.Package.ScenesInPackage[0]));
                // Only the first line's centre was set, so exactly one player comes back from the
                // lineup.
                Assert.Equal(new[] { "Lind" }, RosterHelpers.GetPlayersFromLines(opened.Package.Team.Lineup).Select(x => x.LastName));
            }
        }
    }
}
