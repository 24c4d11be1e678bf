/*
 * Drives the login view, the settings, and the player, team and note edit windows through
 * PlayerSession. PlayerSession hosts the program against the shared ServerFixture, in desktop or
 * mobile form. Each test logs in with its own account name, so the sessions sharing the fixture do
 * not collide. Asynchronous results are awaited with PlayerLoop.RunFramesUntil, which runs frames
 * until a condition holds or the frame limit is reached. The openRoster helper is the shared path
 * to the roster view model: open settings, then the roster tab.
 */
using System;
using System.Linq;
using Noesis;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.Views.Coach;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The login view, the settings and the edit windows as a new user meets them in the program the
    /// Player hosts.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class LoginSettingsAndEditWindowsTests
    {
        /// <summary>
        /// xUnit supplies the server fixture through the constructor, and each session is created
        /// against it.
        /// </summary>
        private readonly ServerFixture _server;

        public LoginSettingsAndEditWindowsTests(ServerFixture server)
        {
            _server = server;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LoginViewOpensItsRegisterAndResetPanelsAndTheMainViewHidesItsLoginContainer(bool mobile)
        {
            // The theory runs once for the desktop form and once for the mobile form.
            using (var session = new PlayerSession(_server, mobile))
            {
                var login = (UserControl)session.Main.Child;
                // The lookup reads named parts of the login control by name.
                Func<string, Visibility> visibility = name => ((UIElement)login.FindName(name)).Visibility;

                Assert.True(((Button)login.FindName("RegisterButton")).PerformClick());
                Assert.Equal(Visibility.Visible, visibility("RegisterContainer"));
                // NotEqual allows the login panel to be either hidden or collapsed while the
                // register panel shows.
                Assert.NotEqual(Visibility.Visible, visibility("LoginContainer"));
                // Back from register returns to login, so the forgot-password button is reachable
                // next.
                Assert.True(((Button)login.FindName("BackButtonInRegister")).PerformClick());
                Assert.True(((Button)login.FindName("ForgotPasswordButton")).PerformClick());
                Assert.Equal(Visibility.Visible, visibility("ResetPasswordContainer"));
                Assert.True(((Button)login.FindName("BackButton")).PerformClick());
                Assert.Equal(Visibility.Visible, visibility("LoginContainer"));

                // The account name depends on the form, so the two theory cases do not log in as
                // the same user.
                session.LogIn((mobile ? "mobile" : "coach") + ".start@club.test");
                // Only the desktop main view is checked for a collapsed login container.
                if (!mobile)
                {
                    Assert.Equal(Visibility.Collapsed, ((UIElement)((FrameworkElement)session.Main.Child).FindName("LoginViewContainer")).Visibility);
                }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PasswordChangeWithAMismatchShowsTheWarning(bool mobile)
        {
            using (var session = new PlayerSession(_server, mobile))
            {
                session.LogIn((mobile ? "mobile" : "coach") + ".password@club.test");
                var settings = session.OpenSettings();
                var warning = (UIElement)settings.FindName("WarningMessageTextBlock");
                // The warning starts out collapsed. The loop waits up to 50 frames for settings to
                // settle before the mismatch is tried.
                Assert.True(PlayerLoop.RunFramesUntil(() => warning.Visibility == Visibility.Collapsed, 50));

                ((PasswordBox)settings.FindName("NewPasswordBox")).Password = "Puck-2025";
                ((PasswordBox)settings.FindName("ConfirmPasswordBox")).Password = "Puck-2026";
                ((ViewModels.Shared.SettingsViewModel)settings.DataContext).ChangePasswordCommand.Execute(null);

                // The new and confirm passwords differ, so the change command shows the warning
                // instead of changing anything.
                Assert.Equal(Visibility.Visible, warning.Visibility);
            }
        }

        [Fact]
        public void PlayerTeamAndNoteWindowsEditTheirItems()
        {
            using (var session = new PlayerSession(_server, false))
            {
                session.LogIn("windows@club.test");
                var roster = openRoster(session);

                // Creating a player opens the edit window with a new Player already in its view
                // model.
                roster.CreateNewPlayerCommand.Execute(null);
                Assert.NotNull(Assert.IsType<EditPlayerViewModel>(session.Find<EditPlayerWindow>().DataContext).Player);
                Assert.True(((Button)session.Find<EditPlayerWindow>().FindName("CloseButton")).PerformClick());
                roster.SelectedTeam = roster.Teams.First();
                roster.EditSelectedTeamCommand.Execute(null);
                // Same checks identity: the edit window gets the roster's selected Team object,
                // not a copy.
                Assert.Same(roster.SelectedTeam, Assert.IsType<EditTeamViewModel>(session.Find<EditTeamWindow>().DataContext).Team);
                Assert.True(((Button)session.Find<EditTeamWindow>().FindName("CloseButton")).PerformClick());

                var note = new Note { Title = "Ice booked", Color = "#FFBC2F2F", Date = DateTime.Today, TeamId = roster.Teams.First().Id };
                // The note is added straight to the repository, so the calendar opened next finds
                // it.
                session.Get<INoteRepository>().Add(note);
                Assert.True(((Button)((FrameworkElement)session.Main.Child).FindName("CalendarMenu")).PerformClick());
                ((CalendarViewModel)session.Find<CalendarView>().DataContext).EditNoteCommand.Execute(note);

                // The edit window's view model holds the note passed to EditNoteCommand.
                Assert.Equal("Ice booked", Assert.IsType<EditNoteViewModel>(session.Find<EditNoteWindow>().DataContext).Note.Title);
            }
        }

        [Fact]
        public void RosterMarksAPlayerWithAServerAccountNextToOneWithoutAnEmail()
        {
            using (var session = new PlayerSession(_server, false))
            {
                session.LogIn("roster.owner@club.test");
                var players = session.Get<IPlayerRepository>();
                players.Add(new Player { FirstName = "Bo" });
                // Only the second player has an email, and it matches the logged-in account, which
                // exists on the server.
                players.Add(new Player { FirstName = "Ana", Email = "roster.owner@club.test" });

                // Opening the roster starts the server lookup of players with an email, and the
                // loop below waits for it.
                openRoster(session);

                // Up to 500 frames are allowed for the server answer to mark the player as an
                // existing user.
                Assert.True(PlayerLoop.RunFramesUntil(() => players.GetAll().Single(x => x.FirstName == "Ana").UserStatus == UserStatus.ExistingUser, 500));
                Assert.Equal(ApplicationType.Coach, players.GetAll().Single(x => x.FirstName == "Ana").ApplicationType);
                // The player without an email is left at None.
                Assert.Equal(UserStatus.None, players.GetAll().Single(x => x.FirstName == "Bo").UserStatus);
            }
        }

        [Fact]
        public void MobileLoginLanguageChoiceStartsAtTheCurrentLanguage()
        {
            using (var session = new PlayerSession(_server, true))
            {
                var viewModel = (ViewModels.Mobile.LoginViewModel)((FrameworkElement)session.Main.Child).DataContext;
                // The selection dialog is looked up in the whole view content, not inside the
                // login control.
                var dialog = (FrameworkElement)session.View.Content.FindName("SelectionDialog");

                viewModel.SelectLanguageCommand.Execute(null);

                // The list's selected index must equal the position of the current language in the
                // supported languages, so the list opens at the current choice.
                Assert.Equal(viewModel.Localizator.GetSupportedLanguages().FindIndex(x => x.Tag == viewModel.SelectedLanguage.Tag), ((ListBox)dialog.FindName("Items")).SelectedIndex);
                Assert.True(((Button)dialog.FindName("LeftButton")).PerformClick());
                // After LeftButton, the test expects en_US as the selected language.
                Assert.Equal(GALLANIX.Localization.LanguageTag.en_US, viewModel.SelectedLanguage.Tag);
            }
        }

        /// <summary>
        /// Settings must be open first, because the roster button lives in the coach corner view
        /// that settings shows.
        /// </summary>
        private static RosterViewModel openRoster(PlayerSession session)
        {
            session.OpenSettings();
            Assert.True(((RadioButton)session.Find<CoachCornerView>().FindName("RosterButton")).PerformClick());
            return (RosterViewModel)session.Find<RosterView>().DataContext;
        }
    }
}
