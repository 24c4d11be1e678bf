/*
 * Runs MessagesViewModel on two received files already in the database while the server address
 * does not answer. It checks the ordering, the expiry flags and days left, and the no-connection
 * message once the connection attempt ends. Deleting the expired file through the confirmation
 * dialog removes it from the list and from the repository's listing, while the row itself stays
 * stored.
 */
using System;
using System.Linq;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.UI.UserControls;
using Noesis;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Models;
using TELTALIA.ViewModels.Shared;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The inbox (MessagesView), offline: the files were stored by an earlier fetch and the server
    /// does not answer now.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class MessagesTests
    {
        [Fact]
        public void StoredFilesShowNewestFirstWithTheExpiredMarkedAndDeletedOnesBecomeInactive()
        {
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            using (var application = new TestApplication { ServerURL = "http://127.0.0.1:9" })
            {
                var syncService = database.CreateSynchronizationService();
                var recievedFiles = new RecievedFileRepository(syncService, connection, application);
                // Dates are Unix seconds in UTC, so the offsets below are counted in seconds with
                // day = 86400.
                var now = DateTime.UtcNow.ToUnixTimeStampFromUtc();
                const long day = 24 * 60 * 60;
                // The first file was sent 20 days ago and expired 6 days ago. The second was sent
                // 1 day ago and expires 10 days plus 60 seconds from now, which gives 10 whole
                // days left.
                recievedFiles.AddRange(new[]
                {
                    new RecievedFile { ServerFileId = 1, FileName = "Breakout", FileType = RecievedFileType.Picture, SentFromEmail = "a@club.example", SentDate = now - 20 * day, ExpirationDate = now - 6 * day },
                    new RecievedFile { ServerFileId = 2, FileName = "Monday", FileType = RecievedFileType.Package, SentFromEmail = "b@club.example", SentDate = now - day, ExpirationDate = now + 10 * day + 60 }
                });
                var localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");
                // A licence that runs 30 more days keeps the inbox usable.
                var userSettings = new XMLUserSettings(application) { UserId = 7, ApplicationType = ApplicationType.Coach, ExpirationDate = DateTime.Now.AddDays(30) };
                var shareService = new ShareService(new AuthorizationService(application, "coach@club.example", "secret"), application, recievedFiles,
                    new SceneRepository(syncService, application, new SpielfeldModelSerializer()), new TagRepository(syncService), userSettings, localizator);
                var dialog = new DialogBox();
                var messages = new MessagesViewModel(recievedFiles, shareService, userSettings, dialog, localizator);

                messages.NavigateTo(null, null);
                // Newest first by sent date: the file sent 1 day ago comes before the one sent 20
                // days ago.
                Assert.Equal(new[] { "Monday", "Breakout" }, messages.Messages.Select(x => x.Name));
                Assert.Equal(new[] { false, true }, messages.Messages.Select(x => x.HasExpired));
                Assert.Equal(10, messages.Messages[0].DayUntilExpiration);
                // The connection attempt runs over frames, and up to 500 are allowed for it to
                // finish.
                Assert.True(PlayerLoop.RunFramesUntil(() => !messages.ConnectingToServer, 500));
                // The message is the key itself, because the localizator returns keys unchanged.
                Assert.Equal("No_Internet_Connection_Message", messages.ConnectionMessage);

                var expired = messages.Messages[1].File;
                // Delete can run only with a selected message, hence the CanExecute check.
                messages.Messages[1].IsSelected = true;
                Assert.True(messages.DeleteCommand.CanExecute(null));
                messages.DeleteCommand.Execute(null);
                // LeftButton confirms the delete in the dialog the view model opened.
                Assert.True(((Button)dialog.FindName("LeftButton")).PerformClick());
                Assert.Equal("Monday", messages.Messages.Single().Name);
                Assert.NotNull(recievedFiles.GetById(expired.Id));
                // The row is still found by Id but is missing from the sent-time listing, so it is
                // marked inactive rather than removed.
                Assert.DoesNotContain(recievedFiles.GetAllBySentTimeDescending(), x => x.Id == expired.Id);
            }
        }
    }
}
