/*
 * Two background jobs started by a log-in are checked. The shared `_server` serves both a separate
 * `Device` and a `PlayerSession`. Neither job finishes inside `LogIn`, so each test runs the
 * player loop frame by frame for up to 500 frames until its condition holds, and fails if it never
 * does.
 */
using System.Text;
using Noesis;
using SqliteExtensions.Synchronization;
using TELTALIA.DataAccess;
using TELTALIA.ViewModels.Coach;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The work App starts in the background for a signed-in user: the check for changes made on other
    /// devices, and the sponsor images of the log-in answer.
    /// </summary>
    public partial class ServerJobTests
    {
        [Fact]
        public void ChangesMadeOnAnotherDeviceShowInTheMainViewWithoutASync()
        {
            // The tablet and the laptop sign in with the same address, so the scene made on one
            // belongs to the user of the other.
            Register("other.device@club.test");
            using (var tablet = new Device(_server.Url, "other.device@club.test"))
            {
                var scene = tablet.AddPicture("Backcheck", new byte[] { 5 });
                // The tablet's sync must succeed before the laptop signs in, so the change is
                // already on the server when the laptop's check runs.
                Assert.Equal(SynchronizationResult.Succes, tablet.Synchronize().Result);

                using (var laptop = new PlayerSession(_server, false))
                {
                    laptop.LogIn("other.device@club.test");
                    var main = (MainViewModel)((FrameworkElement)laptop.Main.Child).DataContext;
                    Assert.True(PlayerLoop.RunFramesUntil(() => main.HasDataChanges, 500));
                    // The scene is still absent locally, so the change was only reported and not
                    // pulled in.
                    Assert.Null(laptop.Get<ISceneRepository>().GetById(scene.Id));
                }
            }
        }

        [Fact]
        public void SeededSponsorImagesAreStoredForTheBoardAfterALogIn()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn(ServerFixture.PortalAdmin);
                var sponsors = app.Get<Sponsors>();
                var global = Encoding.UTF8.GetBytes(ServerFixture.GlobalSponsorImage);
                var club = Encoding.UTF8.GetBytes(ServerFixture.ClubSponsorImage);

                // The images come one after the other, the global one first.
                Assert.True(PlayerLoop.RunFramesUntil(() => sponsors.GetSponsors(ServerFixture.Organisation).Item4?.Length == club.Length, 500));
                // The wait ends once the club image, which comes last, has its full length, so
                // both images are read back here.
                var board = sponsors.GetSponsors(ServerFixture.Organisation);
                Assert.Equal(global, board.Item1);
                Assert.Equal(club, board.Item4);
                // Without an organisation the club slot stays empty.
                Assert.Null(sponsors.GetSponsors(null).Item4);
            }
        }
    }
}
