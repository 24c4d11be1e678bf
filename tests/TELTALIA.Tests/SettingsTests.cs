/*
 * Drives the settings screens through the hosted program against ServerFixture's server. Each test
 * opens a PlayerSession, whose flag selects the mobile views when true and the coach views when
 * false, logs in, and opens the settings. It then acts through view-model commands, dialog buttons
 * and file-dialog items the way a user would. Afterwards it checks the views shown, the settings
 * stored for that email, or the server's answer.
 */
using System;
using System.IO;
using System.Linq;
using GALLANIX.Localization;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.Logging.Abstractions;
using Noesis;
using NoesisExtensions.Utilities;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Models;
using TELTALIA.ViewModels.Shared;
using UnityStub;
using Xunit;
using Path = System.IO.Path;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The jobs of the settings, through the settings view model the program registers, in the
    /// program the Player hosts, against the server stand-in.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class SettingsTests
    {
        /// <summary>
        /// Its Url is the ServerURL for the separate application that questions the server after a
        /// device is unregistered.
        /// </summary>
        private readonly ServerFixture _server;

        public SettingsTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void DeletedAccountIsGoneAndTheUserLoggedOut()
        {
            // False selects the coach views, which is why the tests expect Views.Coach.LoginView
            // after logging out.
            using (var session = new PlayerSession(_server, false))
            {
                session.LogIn("delete.me@club.test");
                var settings = (SettingsViewModel)session.OpenSettings().DataContext;

                // The command only opens the confirmation dialog, and clicking its left button is
                // what confirms the deletion.
                settings.DeleteAccountCommand.Execute(null);
                Assert.True(((Button)((FrameworkElement)session.View.Content.FindName("DialogBox")).FindName("LeftButton")).PerformClick());

                // The user counts as logged out once the main area shows the coach login view.
                Assert.True(PlayerLoop.RunFramesUntil(() => session.Main.Child is Views.Coach.LoginView, 500));
                // Registering the same email again yields an int id and not UserAlreadyExists,
                // which shows that the account is gone on the server.
                Assert.IsType<int>(session.Register("delete.me@club.test"));
            }
        }

        [Fact]
        public void UnregisteredDeviceIsFreedAndTheUserLoggedOut()
        {
            using (var session = new PlayerSession(_server, false))
            {
                session.LogIn("device@club.test");
                var settings = (SettingsViewModel)session.OpenSettings().DataContext;
                // The session id is read before unregistering, because it is the device id the
                // server knew.
                var deviceId = settings.UserSettings.SessionId;

                settings.UnregisterDeviceCommand.Execute(null);

                Assert.True(PlayerLoop.RunFramesUntil(() => session.Main.Child is Views.Coach.LoginView, 500));
                using (var application = new TestApplication { ServerURL = _server.Url })
                {
                    // A separate application with its own authorization asks the server, since the
                    // session has been logged out.
                    var accounts = new AccountManagmentService(new AuthorizationService(application, "device@club.test", SecurityHelper.EncryptPasswordAsString(PlayerSession.Password)), application, NullLogger.Instance);
                    object answer = null;
                    accounts.UnregisterDevice(deviceId, UnityEngine.Application.platform, () => answer = "unregistered", (error, message) => answer = error);
                    Assert.True(PlayerLoop.RunFramesUntil(() => answer != null, 500));
                    // NoSuchDevice shows that the server no longer holds this device.
                    Assert.Equal(UnregisterDeviceError.NoSuchDevice, answer);
                }
            }
        }

        [Fact]
        public void LanguageSportModeDateFormatAndPackageOrderChosenInTheCoachSettingsAreSaved()
        {
            using (var session = new PlayerSession(_server, false))
            {
                session.LogIn("choices@club.test");
                var settings = (SettingsViewModel)session.OpenSettings().DataContext;

                // Each assignment is saved on its own, because the stored settings are read
                // straight afterwards without any explicit save.
                settings.SelectedLanguage = settings.SupportedLanguages.Single(x => x.Tag == LanguageTag.de);
                settings.SelectedSportMode = settings.SportModes.Single(x => x.Value == SportMode.Inline);
                // The second date format is the one stored as "M. d. yyyy".
                settings.SelectedDateFormat = settings.DateFormats[1];
                settings.SelectedPackageListOrder = settings.PackageListOrders.Single(x => x.Value == PackageListOrder.ByCreationDate);

                // A fresh program instance reads the same data folder and finds the choices stored
                // under this email.
                var stored = new XMLUserSettings(new TELTALIAApplication("1.2.0", 120, false));
                stored.LoadUser("choices@club.test");
                Assert.Equal(LanguageTag.de, stored.SelectedLanguageTag);
                Assert.Equal(SportMode.Inline, stored.SportMode);
                Assert.Equal("M. d. yyyy", stored.DateFormat);
                Assert.Equal(PackageListOrder.ByCreationDate, stored.PackageListOrder);
                // The view model still reports German after the language switch.
                Assert.Equal(LanguageTag.de, settings.SelectedLanguage.Tag);
            }
        }

        [Fact]
        public void ClubIconPickedAndBackgroundColourChosenInTheSettingsShowInTheMainView()
        {
            using (var session = new PlayerSession(_server, false))
            {
                session.LogIn("icon@club.test");
                var mainView = (Views.Coach.MainView)session.Main.Child;
                // Before a picture is picked, the main view does not show the club icon.
                Assert.NotEqual(Visibility.Visible, ((UIElement)mainView.FindName("ClubIcon")).Visibility);
                var settingsView = session.OpenSettings();
                var settings = (SettingsViewModel)settingsView.DataContext;
                var dialog = (FrameworkElement)session.View.Content.FindName("FileDialog");
                // The first tree item of the file dialog is a folder, and the picture is copied
                // there under a unique name so that the dialog lists it.
                var home = (TreeViewItem)((TreeView)dialog.FindName("foldersItem")).Items[0];
                var picture = Path.Combine(((FileDescription)home.Header).Path, Guid.NewGuid() + ".png");
                File.Copy(Path.Combine(UnityEngine.Application.streamingAssetsPath, "TELTALIAIceLogo.png"), picture);

                // The command opens the file dialog, expanding the folder lists its files, and the
                // copied picture is selected before Open is clicked.
                settings.ChangeClubIconCommand.Execute(null);
                home.IsExpanded = true;
                Enumerable.Range(0, home.Items.Count).Select(i => home.Items[i]).OfType<TreeViewItem>().Single(x => ((FileDescription)x.Header).Path == picture).IsSelected = true;
                Assert.True(((Button)dialog.FindName("OpenButton")).PerformClick());
                settings.SelectedBackgroundColor = settings.BackgroundColors.Last();

                // The picked file's bytes end up in the synchronized user settings.
                Assert.Equal(File.ReadAllBytes(picture), session.Get<SynchronizedUserSettings>().ClubIcon);
                Assert.Equal(Visibility.Visible, ((UIElement)mainView.FindName("ClubIcon")).Visibility);
                Assert.Equal(Visibility.Collapsed, ((UIElement)settingsView.FindName("ClubIconDefault")).Visibility);
                var colour = settings.BackgroundColors.Last();
                Assert.Equal(colour.Id, session.Get<IUserSettings>().AppBackgroundId);
                // The main view's AppBackground brush takes the chosen colour's RGB values, and
                // the colour's Id is stored in the user settings.
                Assert.Equal(ColorFactory.FromRgb(colour.R, colour.G, colour.B), ((SolidColorBrush)mainView.Resources["AppBackground"]).Color);
            }
        }

        [Fact]
        public void TermsAreShownFromTheMobileSettings()
        {
            // True selects the mobile views and their settings view model.
            using (var session = new PlayerSession(_server, true))
            {
                session.LogIn("terms@club.test");
                var settings = (ViewModels.Mobile.SettingsViewModel)session.OpenSettings().DataContext;

                settings.ShowTermsAndConditionsCommand.Execute(null);

                // The terms open inside the main view's PartialViewContainer, not as a separate
                // page.
                Assert.IsType<Views.Mobile.TermsAndConditionsView>(((Border)((FrameworkElement)session.Main.Child).FindName("PartialViewContainer")).Child);
            }
        }
    }
}
