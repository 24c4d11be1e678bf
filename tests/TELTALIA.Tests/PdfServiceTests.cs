/*
 * Writes PDF sheets with PdfService from drills, packages and teams stored in a fresh test
 * database, reads the pages back as text through PdfText, and checks the names, the date and the
 * one event logged. The constructor builds the application while TELTALIA_DATA_PATH points at a
 * per-test temp folder, then lets ApplicationFilesSetup fill it and migrates the database before
 * the repositories are made over one synchronization service. The test class is itself the
 * IEventLogger handed to PdfService, so every Log call lands in _events. Dispose removes both the
 * database and the data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALLANIX.Localization;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities.Pdf;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// PDF sheets made from data in the database, with the streaming assets that ApplicationFilesSetup
    /// copies into the settings folder, and read back from the file.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class PdfServiceTests : IDisposable, IEventLogger
    {
        private readonly TestDatabase _database = new TestDatabase();
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder name.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "teltalia-pdf-" + Guid.NewGuid().ToString("N"));
        private readonly TELTALIAApplication _application;
        private readonly SqliteExtensions.Synchronization.SynchronizationService _syncService;
        private readonly SceneRepository _scenes;
        private readonly TeamRepository _teams;
        private readonly PackageRepository _packages;
        private readonly PdfService _pdfService;
        /// <summary>
        /// Filled by the three Log overloads below, in call order.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        public PdfServiceTests()
        {
            string previous = Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH");
            // The variable is process-wide, so it is set only around the application's
            // construction and then restored, even when the earlier value was null (which removes
            // it again).
            Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", _dataFolder);
            _application = new TELTALIAApplication("1.0", 1, false);
            Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", previous);
            new ApplicationFilesSetup(null, _application).Setup();

            // The connection Migrate returns is disposed at once; the repositories work through
            // the synchronization service made from the database next.
            _database.Migrate().Dispose();
            _syncService = _database.CreateSynchronizationService();
            _scenes = new SceneRepository(_syncService, _application, new SpielfeldModelSerializer());
            _teams = new TeamRepository(_syncService);
            _packages = new PackageRepository(_syncService);
            var userSettings = new XMLUserSettings(_application) { FirstName = "Anna", LastName = "Berg" };
            var localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");
            // Passing this as the logger is what lets the tests assert on _events.
            _pdfService = new PdfService(_teams, _scenes, userSettings, _application, localizator, new SynchronizedUserSettings(_syncService, _application), this);
        }

        [Fact]
        public void SingleDrillSheetShowsTheDrillFromTheDatabase()
        {
            // The drill is saved with its description and preview, then loaded back by id, so the
            // sheet shows stored data rather than the in-memory object.
            Scene drill = addDrill("Breakout 3 on 2");
            string path = _application.GetTemporaryFilePath("pdf");

            ((IPdfService)_pdfService).SingleDrillToPdf(path, _scenes.GetById(drill.Id));

            // Single also asserts that exactly one page was written.
            string page = PdfText.ReadPages(path).Single();
            Assert.Contains("Breakout 3 on 2", page);
            Assert.Contains("Pass to the far winger.", page);
            // The three-argument Log overload joins its parts with spaces, so this is event
            // PdfCreated with property Type set to Drill.
            Assert.Equal("PdfCreated Type Drill", _events.Single());
        }

        [Theory]
        [InlineData(false, 3, "Package")]
        [InlineData(true, 1, "PackageCompact")]
        public void PackagePlanHasATeamPageAndThreeDrillsOrEightCompactDrillsAPage(bool compact, int pageCount, string type)
        {
            // With four drills, three to a page take two pages plus the team page, 3 in all; at
            // eight to a page they fit on one page, which also carries the lineup.
            var package = new Package { Name = "Power play week", Description = "Week plan.", Keypoints = "Quick passes." };
            _packages.Add(package);
            // Order runs 1 to 4, so Drill 4 is expected on the last page.
            _packages.UpdateSceneInPackage(package, Enumerable.Range(1, 4).Select(i => new SceneInPackage { Id = addDrill("Drill " + i).Id, Minutes = 10, Order = i }).ToList());
            _packages.AddTeamToPackage(package, addTeamWithLine("U12 Falcons", "Top line"));
            // Loaded with its scenes, team, players and lineup, as ShareViewModel loads a package.
            package.ScenesInPackage = _packages.GetAllScenesInPackage(package).ToList();
            package.Team = _packages.GetTeamInPackage(package);
            package.Team.Players = _teams.GetAllPlayersInTeam(package.Team).ToList();
            package.Team.Lineup = _teams.GetAllLinesInTeam(package.Team).ToList();
            string path = _application.GetTemporaryFilePath("pdf");

            if (compact)
            {
                ((IPdfService)_pdfService).PackageToPdfCompact(path, package, new DateTime(2026, 3, 1), null);
            }
            else
            {
                ((IPdfService)_pdfService).PackageToPdf(path, package, new DateTime(2026, 3, 1), null);
            }

            // Every page repeats the package name (upper-cased) and the date given, in
            // day.month.year form.
            List<string> pages = PdfText.ReadPages(path);
            Assert.Equal(pageCount, pages.Count);
            Assert.All(pages, page => Assert.Contains("POWER PLAY WEEK", page));
            Assert.All(pages, page => Assert.Contains("01.03.2026", page));
            Assert.Contains("DRILL 4", pages.Last());
            Assert.Contains("TOP LINE", pages.First());
            Assert.Equal("PdfCreated Type " + type, _events.Single());
        }

        [Fact]
        public void LineupSheetShowsTheTeamAndItsLines()
        {
            // The lineup must be loaded into team.Lineup before the sheet is written.
            Team team = addTeamWithLine("U12 Falcons", "Top line");
            team.Lineup = _teams.GetAllLinesInTeam(team).ToList();
            string path = _application.GetTemporaryFilePath("pdf");

            _pdfService.LineupToPdf(path, team);

            string page = PdfText.ReadPages(path).Single();
            Assert.Contains("U12 FALCONS", page);
            Assert.Contains("TOP LINE", page);
            // PdfText ends each shown string with a newline, so this checks that the centre's
            // number 87 is a text run of its own.
            Assert.Contains("87\n", page);
        }

        [Fact]
        public void JpegSizeIsReadFromTheFrameHeaderAndOtherBytesAreRefused()
        {
            // The court image is also every test drill's preview; its frame header gives 16 by 8.
            Size size = JPEGUtils.GetJpegImageSize(File.ReadAllBytes(_application.EmptyCourtHockeyImagePath));

            Assert.Equal((16, 8), (size.w, size.h));
            // The logo file's bytes are refused with an ArgumentException.
            Assert.Throws<ArgumentException>(() => JPEGUtils.GetJpegImageSize(File.ReadAllBytes(_application.TELTALIAIceLogoPath)));
        }

        public void Log(string eventName)
        {
            _events.Add(eventName);
        }

        /// <summary>
        /// The properties are dropped; only the event name is recorded.
        /// </summary>
        public void Log(string eventName, Dictionary<string, string> properties)
        {
            _events.Add(eventName);
        }

        public void Log(string eventName, string propertyName, string propertyValue)
        {
            _events.Add(eventName + " " + propertyName + " " + propertyValue);
        }

        public void Dispose()
        {
            // The database is disposed before the folder is deleted, which removes it with
            // everything the setup copied into it.
            _database.Dispose();
            Directory.Delete(_dataFolder, true);
        }

        /// <summary>
        /// A drill with a 2:1 preview, as EditFileViewModel saves one.
        /// </summary>
        private Scene addDrill(string name)
        {
            // The description is the text the single-drill test looks for on the page.
            var drill = new Scene { Name = name, Description = "Pass to the far winger.", Keypoints = "Head up.", Tags = { "Breakout" } };
            _scenes.Add(drill);
            // The preview bytes are the court image that the JPEG test reads as 16 by 8.
            _scenes.AddPreview(drill, File.ReadAllBytes(_application.EmptyCourtHockeyImagePath));
            return drill;
        }

        /// <summary>
        /// A team with one red line centred by number 87, as RosterViewModel adds a team and its lines.
        /// </summary>
        private Team addTeamWithLine(string teamName, string lineName)
        {
            // Number 87 is what the lineup test finds on the sheet.
            var center = new Player { FirstName = "Sid", LastName = "Kane", Number = 87 };
            // The centre is stored before the line that refers to it.
            new PlayerRepository(_syncService).Add(center);
            var team = new Team { Name = teamName };
            _teams.Add(team);
            var lines = new List<Line> { new Line { Name = lineName, Color = LineColor.Red, Center = center } };
            // The lines are stored first, then linked to the team.
            new LineRepository(_syncService).Add(lines);
            _teams.UpdateLinesInTeam(team, lines);
            return team;
        }
    }
}
